/*
 * Works out the world position a thrown gadget starts from, relative to the local player's avatar.
 * GetStartPosition reads the crouch and cover state, picks an offset, and turns it into a world
 * offset with GetRelativeOffset. In cover, CoverOffset takes the offset from a table returned by
 * GetVectorBlendTree and blends the two entries 45 degrees apart that surround the cover look
 * angle. Out of cover it uses one of two fixed offsets.
 */
using UnityEngine;
using System.Collections.Generic;

public class GadgetAiming
{
	public static Vector3 GetStartPosition()
	{
		GameObject gameObject = GameInfoHelper.GetMyAvatar ();
		AgentCoverController coverController = gameObject.GetComponent<AgentCoverController>();
		AgentLocomotionController locomotionController = gameObject.GetComponent<AgentLocomotionController>();
		bool isCrouching = locomotionController.isCrouching;
		bool inCover = coverController.inCover;
		bool lookingLeft = coverController.lookingLeft;
		float angle = coverController.coverLookAngle;
		
		Vector3 offset;
		// In cover the offset is turned by the avatar's transform. Out of cover it is turned by
		// the camera's transform, so it follows the direction the camera faces.
		if (inCover) {
			offset = GetRelativeOffset (CoverOffset (angle, isCrouching, lookingLeft), gameObject.transform);
		} else {
			offset = GetRelativeOffset (isCrouching ? new Vector3 (0.48f, 0.73f, 0.36f) : new Vector3 (0.45f, 1.14f, 0.49f),
            	                       AgentCameraController.instance.transform);
		}
		
		return gameObject.transform.position + offset;
	}

    /// <summary>
    /// Right and forward are flattened onto the horizontal plane and up is world up. As a result x
    /// is sideways, y is pure height and z is ahead, however the transform is tilted.
    /// </summary>
    private static Vector3 GetRelativeOffset(Vector3 offset, Transform transform)
	{
		Vector3 right = MiscUtils.NormalizeXZ (transform.right);
		Vector3 up = Vector3.up;
		Vector3 forward = MiscUtils.NormalizeXZ (transform.forward);
		
		return right * offset.x + up * offset.y + forward * offset.z;
	}

	private static Vector3 CoverOffset(float angle, bool isCrouching, bool lookingLeft)
	{
		Dictionary<float,Vector3> vectorBlendTree = GetVectorBlendTree (isCrouching, lookingLeft);
		float leftAngle = 0f;
		float rightAngle = 0f;
		// Scans the eight 45-degree bands from -180 to 180 for the one that strictly contains the
		// angle, so an angle of 100 picks 90 and 135. If the angle sits exactly on a band edge
		// such as 45, or lies outside the range, no band matches. Both ends then stay 0, and the
		// 0-degree entry is returned unblended, because Lerp clamps its factor.
		for (float i = -180f; i <= 135f; i += 45f) {
			if (i < angle && i + 45f > angle) {
				leftAngle = i;
				rightAngle = i + 45f;
			}
		}
		Vector3 leftVector = vectorBlendTree [leftAngle];
		Vector3 rightVector = vectorBlendTree [rightAngle];

		// For an angle of 100 the factor is (100 - 90) / 45 ≈ 0.22, so the result lies 22% of the
		// way from the 90 entry to the 135 entry.
		float blendFactor = (angle - leftAngle) / 45f;
		Vector3 blended = Vector3.Lerp(leftVector, rightVector, blendFactor);
		Debug.DrawRay(blended, Vector3.up, Color.black);

		return blended;
	}
	
	/// <summary>
	/// Builds one of four tables, chosen by crouching and looking left, with entries every 45
	/// degrees from -180 to 180. In each table the -180 and 180 entries hold the same vector, so
	/// blending across the wrap-around gives no jump. A new dictionary is allocated on every call.
	/// </summary>
	private static Dictionary<float, Vector3> GetVectorBlendTree( bool isCrouching, bool lookingLeft)
	{
		if (isCrouching) {
			if (lookingLeft) {
				return new Dictionary<float, Vector3> () {
					{ -180f, new Vector3(0.38f, 0.67f, 0.51f)}, { -135f, new Vector3(0.48f, 0.71f, 0.41f)}, { -90f, new Vector3(0.65f, 0.74f, 0.25f)}, 
					{ -45f, new Vector3(0.65f, 0.92f, 0.16f)}, { 0f, new Vector3(0.76f, 0.88f, 0.04f)}, { 45f, new Vector3(0.70f, 0.98f, -0.11f)}, 
					{ 90f, new Vector3(-0.15f, 0.59f, 0.48f)}, { 135f, new Vector3(0.02f, 0.63f, 0.53f)}, { 180f, new Vector3(0.38f, 0.67f, 0.51f)}
				};
			} else {
				return new Dictionary<float, Vector3> () {
					{ -180f, new Vector3(0.04f, 0.64f, 0.57f) }, { -135f, new Vector3(0.45f, 0.69f, 0.52f) }, { -90f, new Vector3(0.6f, 0.61f, 0.24f) }, 
					{ -45f, new Vector3(-0.75f, 0.80f, -0.17f) }, { 0f, new Vector3(-0.71f, 0.96f, 0.09f) }, { 45f, new Vector3(-0.54f, 0.89f, 0.39f) },
					{ 90f, new Vector3(-0.40f, 0.60f, 0.45f) }, { 135f, new Vector3(-0.13f, 0.68f, 0.64f) }, { 180f, new Vector3(0.04f, 0.64f, 0.57f) }
				};
			}
		} else {
			if (lookingLeft) {
				return new Dictionary<float, Vector3> () {
					{ -180f, new Vector3(0.25f, 0.92f, 0.32f) }, { -135f, new Vector3(0.32f, 1.01f, 0.3f) }, { -90f, new Vector3(0.67f, 1.05f, -0.11f) }, 
					{ -45f, new Vector3(0.59f, 0.92f, 0.19f) }, { 0f, new Vector3(0.72f, 1.10f, -0.06f) }, { 45f, new Vector3(0.67f, 0.81f, -0.39f) }, 
					{ 90f, new Vector3(-0.29f, 0.97f, 0.08f) }, { 135f, new Vector3(-0.04f, 1.02f, 0.37f) }, { 180f, new Vector3(0.25f, 0.92f, 0.32f) }
				};
			} else {
				return new Dictionary<float, Vector3> () {
					{ -180f, new Vector3(-0.11f, 1.24f, 0.43f) }, { -135f, new Vector3(0.40f, 1.25f, 0.12f) }, { -90f, new Vector3(0.54f, 1.24f, 0.04f) }, 
					{ -45f, new Vector3(-0.72f, 1.09f, -0.06f) }, { 0f, new Vector3(-0.66f, 1.09f, -0.03f) }, { 45f, new Vector3(-0.61f, 1.10f, 0.10f) }, 
					{ 90f, new Vector3(-0.55f, 1.09f, 0.07f) }, { 135f, new Vector3(-0.11f, 1.18f, 0.44f) }, { 180f, new Vector3(-0.11f, 1.24f, 0.43f) }
				};
			} 
		}
	}
}
