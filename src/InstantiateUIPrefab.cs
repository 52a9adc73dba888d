/*
 * Adds the prefab as a child at the prefab's own local position. When this object has a
 * BindOptionValue, each NotifyDescription inside the child, active or not, is linked to it.
 */
using UnityEngine;

public class InstantiateUIPrefab : MonoBehaviour
{
	public GameObject prefab;
	public Transform anchor;
	
	protected GameObject child;

	protected virtual void Awake ()
	{
		child = NGUITools.AddChild(gameObject, prefab);
		child.transform.localPosition = prefab.transform.localPosition;

		BindOptionValue bindOption = GetComponent<BindOptionValue>();
		if(bindOption != null)
		{
			foreach(NotifyDescription notifyScript in child.GetComponentsInChildren<NotifyDescription>(true))
			{
				notifyScript.bindOptionScript = bindOption;
			}
		}
	}	

}
