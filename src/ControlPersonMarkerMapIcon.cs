/*
 * Each frame, places this marker at the head position of the parent Joints, at the root's height.
 * It also turns the marker toward the head's downward axis as returned by MiscUtils.NormalizeXZ.
 * If no head is set it logs a warning and skips the frame.
 */
using UnityEngine;

public class ControlPersonMarkerMapIcon : MonoBehaviour {

	private Joints joints;
	// Use this for initialization
	void Awake () {
		joints = GetComponentInParent<Joints>();
	}
	
	// Update is called once per frame
	void Update (){
		if(joints.head == null)
		{
			Debug.LogWarning("Head is null for " + gameObject.name);
			return;
		}

		Vector3 normalizedDirection = MiscUtils.NormalizeXZ(-joints.head.up);

		Quaternion rotation = Quaternion.LookRotation(normalizedDirection);
		// Under a Player-tagged root the icon is tipped 90° about X and keeps only the yaw.
		if(transform.root.CompareTag("Player"))
		{
			rotation = Quaternion.Euler(90, rotation.eulerAngles.y, 0);
		}

		transform.rotation = rotation;

		Vector3 position = joints.head.position;
		position.y = transform.root.position.y;
		transform.position = position;

		Debug.DrawRay(position, normalizedDirection);
	}
}
