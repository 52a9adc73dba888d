/*
 * Extension methods on Transform that replace one component of world position, local position or
 * local scale and keep the other two, plus a layer setter that walks the whole child hierarchy.
 * Each setter reads the current vector, builds a new Vector3 and assigns it back. Vector3 is a
 * struct returned by value from these properties, so changing one field of the returned copy would
 * leave the transform unchanged.
 */
using UnityEngine;
[System.Serializable]
public static class CSTransform 
{
	/// <summary>
	/// Sets this object's layer, then recurses into each direct child, so every descendant at any
	/// depth ends up on the same layer.
	/// </summary>
	public static void SetLayer( this Transform trans, int layer)
	{
		trans.gameObject.layer = layer;

		foreach (Transform child in trans)
		{
			child.SetLayer(layer);
		}
	}

	/// <summary>
	/// Works in world space. For a transform with a parent, its local position changes as needed to
	/// reach the requested world coordinate.
	/// </summary>
	public static void SetX(this Transform transform, float x)
	{
		Vector3 position = new Vector3(x, transform.position.y, transform.position.z);
		transform.position = position;
	}
	
	public static void SetY(this Transform transform, float y)
	{
		Vector3 position = new Vector3(transform.position.x, y, transform.position.z);
		transform.position = position;
	}
	
	public static void SetZ(this Transform transform, float z)
	{
		Vector3 position = new Vector3(transform.position.x, transform.position.y, z);
		transform.position = position;
	}
	
	/// <summary>
	/// The LocalSet variants work in the parent's space. For an object with no parent, they behave
	/// the same as the world setters.
	/// </summary>
	public static void LocalSetX(this Transform transform, float x)
	{
		Vector3 position = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
		transform.localPosition = position;
	}
	
	public static void LocalSetY(this Transform transform, float y)
	{
		Vector3 position = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
		transform.localPosition = position;
	}
	
	public static void LocalSetZ(this Transform transform, float z)
	{
		Vector3 position = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
		transform.localPosition = position;
	}
	
	/// <summary>
	/// These setters exist only for local scale, because Transform's world-space lossyScale is
	/// read-only.
	/// </summary>
	public static void LocalScaleSetX(this Transform transform, float x)
	{
		Vector3 scale = new Vector3(x, transform.localScale.y, transform.localScale.z);
		transform.localScale = scale;
	}
	
	public static void LocalScaleSetY(this Transform transform, float y)
	{
		Vector3 scale = new Vector3(transform.localScale.x, y, transform.localScale.z);
		transform.localScale = scale;
	}
	
	public static void LocalScaleSetZ(this Transform transform, float z)
	{
		Vector3 scale = new Vector3(transform.localScale.x, transform.localScale.y, z);
		transform.localScale = scale;
	}

	/// <summary>
	/// The topmost transform above this one (itself when it has no parent).
	/// </summary>
	public static Transform GetTopParent(this Transform transform)
	{
		return transform.root;
	}
}
