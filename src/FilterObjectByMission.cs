/*
 * Tags the object "FilterObject". Filter deactivates the object unless the current dialogue folder
 * is in missionsToAppear, and a null list leaves it active. A buffered RPC also deactivates it for
 * other players, including players who join later.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class FilterObjectByMission : Photon.MonoBehaviour
{
	[Tooltip("A list of all missions where this object should appear")]
	public List<InfoLevel.DialogueName> missionsToAppear;

	private void Awake()
	{
		base.gameObject.tag = "FilterObject";
	}

	public void Filter()
	{
		if (missionsToAppear != null && !missionsToAppear.Contains(InfoLevel.instance.dialogueFolder))
		{
			FuckOff();
			photonView.RPC("FuckOff", PhotonTargets.OthersBuffered);
		}
	}

	[RPC]
	public void FuckOff()
	{
		base.gameObject.SetActive(false);
	}
}
