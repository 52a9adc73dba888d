/*
 * Each time ThrowGrenadeEvent runs, records the right hand's position in this object's local
 * space. It then logs the running mean of all recorded points together with the newest one, to two
 * decimals.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrowEventTester : MonoBehaviour
{
	private Joints joints;

	private List<Vector3> throws;

	private void Awake()
	{
		this.joints = base.GetComponent<Joints>();
		this.joints.ReferenceJoints();
		this.throws = new List<Vector3>();
	}

	private void ThrowGrenadeEvent()
	{
		Vector3 item = base.transform.InverseTransformPoint(this.joints.rightHand.position);
		this.throws.Add(item);
		Vector3 zero = Vector3.zero;
		foreach (Vector3 vector in this.throws)
		{
			zero += vector;
		}
		// The count is at least one here because the new point was just added, so the division
		// never divides by zero.
		zero /= (float)this.throws.Count;
		Debug.Log(string.Concat(new string[]
		{
			"(",
			this.throws.Count.ToString(),
			") Mean: [",
			zero.x.ToString("0.00"),
			", ",
			zero.y.ToString("0.00"),
			", ",
			zero.z.ToString("0.00"),
			"] New [",
			item.x.ToString("0.00"),
			", ",
			item.y.ToString("0.00"),
			", ",
			item.z.ToString("0.00"),
			"]"
		}));
	}
}
