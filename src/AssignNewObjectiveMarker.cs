/*
 * Switches the active map objective marker on every client. The caller runs the switch locally,
 * then sends it as a buffered RPC to the others, so players who join later replay it too. Each
 * listed marker needs a ControlMapIconScale component.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class AssignNewObjectiveMarker : Photon.MonoBehaviour
{
	public GameObject currentObjectiveMarker;

	public List<GameObject> newObjectiveMarker;

	public void SetNewObjectiveInMap()
	{
		this.SetNewObjectiveInMapMC();
		base.photonView.RPC("SetNewObjectiveInMapMC", PhotonTargets.OthersBuffered, new object[0]);
	}

	[RPC]
	private void SetNewObjectiveInMapMC()
	{
		if (this.currentObjectiveMarker != null)
		{
			this.currentObjectiveMarker.SetActive(false);
		}
		if (this.newObjectiveMarker != null)
		{
			for (int i = 0; i < this.newObjectiveMarker.Count; i++)
			{
				this.newObjectiveMarker[i].SetActive(true);
				this.newObjectiveMarker[i].GetComponent<ControlMapIconScale>().ActivateRelatedObjectiveGO();
			}
		}
	}
}
