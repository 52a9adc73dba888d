/*
 * Tags the object "FilterObject". When the global story bool differs from value, Filter
 * deactivates the object locally and, through a buffered RPC, for other players, including later
 * joiners.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class FilterObjectByStoryBool : Photon.MonoBehaviour
{
	[Tooltip("The key string of a variable in the GLOBAL dictionary")]
	public string variable;

	[Tooltip("The value that the variable SHOULD HAVE for the object to appear")]
	public bool value;

	private void Awake()
	{
		base.gameObject.tag = "FilterObject";
	}

	public void Filter()
	{
		if (GlobalStoryDictionary.instance.GetBool(variable) != value)
		{
			FuckOff();
			photonView.RPC("FuckOff", PhotonTargets.OthersBuffered);
		}
	}

	[RPC]
	public void FuckOff()
	{
		base.transform.gameObject.SetActive(false);
	}
}
