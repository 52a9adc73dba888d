/*
 * Makes an AI walking through this trigger look sideways toward the point's forward direction, and
 * draws that direction as a yellow arrow in the editor.
 */
using UnityEngine;

/// <summary>
/// Used with the investigation order to make the investigator look towards a specific direction. 
/// </summary>
public class InvestigationPoint : MonoBehaviour
{
	void Awake()
	{
		Collider handle = GetComponent<Collider>();

		if (handle == null || !handle.isTrigger)
			Debug.LogWarning("No Trigger attached to investigation point. ");
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawRay(transform.position, transform.forward);
		Gizmos.DrawRay(transform.position + transform.forward, (-transform.forward + transform.right).normalized * 0.2f);
		Gizmos.DrawRay(transform.position + transform.forward, (-transform.forward - transform.right).normalized * 0.2f);
	}

	void OnTriggerEnter(Collider col)
	{
		if (!col.gameObject.CompareTag("AI"))
			return;

		float signedAngle = MiscUtils.SignedAngle(col.transform.forward, transform.forward);

		// Only a crossing at roughly right angles triggers a look: angles within 45 of the point's
		// forward or beyond 135 return, while 90 gives Right and -90 gives Left.
		if (Mathf.Abs(signedAngle) <= 45 || Mathf.Abs(signedAngle) >= 135)
			return;

		// ROTATE
		LeftRight lookDirection = signedAngle > 0 ? LeftRight.Right : LeftRight.Left;
		col.GetComponent<AIAnimationController>().Look((int)lookDirection);
	}
}
