/*
 * Positions a crosshair overlay on a map screen by setting two offsets on the material that uses a
 * particular shader, choosing them from the current dialogue folder. MoveReticle applies the
 * offsets locally, then sends a buffered RPC so other players, including those who join later,
 * apply the same values. When no material uses that shader, nothing changes.
 */
using UnityEngine;

// ReSharper disable CheckNamespace
[RequireComponent(typeof(PhotonView))]
public class HQCommScreenCrosshairController : Photon.MonoBehaviour
// ReSharper restore CheckNamespace
{
	public void MoveReticle()
	{
		UpdateReticle((int)InfoLevel.instance.dialogueFolder);
		photonView.RPC("UpdateReticle", PhotonTargets.OthersBuffered, (int)InfoLevel.instance.dialogueFolder);
	}

	[RPC]
	void UpdateReticle(int missionNumber)
	{
		// The search takes the first material whose shader name matches; -1 means none was found.
		int reticleMaterialIndex = -1;
		for( int i = 0; i < this.renderer.materials.Length; ++i )
		{
			if( this.renderer.materials[i].shader.name == "EvraDex/Special/HQCommScreen Map" )
			{
				reticleMaterialIndex = i;
				break;
			}
		}

		if( reticleMaterialIndex == -1 )
		{
			return;
		}

		// The int from the RPC is cast back to the enum; any value not listed below, unknown
		// numbers included, falls to the default offsets.
		InfoLevel.DialogueName dialogueName = (InfoLevel.DialogueName)missionNumber;

		switch( dialogueName )
		{
		case InfoLevel.DialogueName.HQMission01:
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetX", -15.03f);
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetY", -8.38f);
			break;
		case InfoLevel.DialogueName.HQMission02:
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetX", -17.45f);
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetY", -9.20f);
			break;
		// Missions 3 and 4 share one pair of offsets, and so do missions 5 and 6.
		case InfoLevel.DialogueName.HQMission03:
		case InfoLevel.DialogueName.HQMission04:
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetX", -17.21f);
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetY", -9.18f);
			break;
		case InfoLevel.DialogueName.HQMission05:
		case InfoLevel.DialogueName.HQMission06:
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetX", -17.63f);
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetY", -9.10f);
			break;
		case InfoLevel.DialogueName.HQMission07:
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetX", -14.70f);
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetY", -8.75f);
			break;
		default:
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetX", -17.26f);
			this.renderer.materials[reticleMaterialIndex].SetFloat("_OverlayCrosshairOffsetY", -9.05f);
			break;
		}
	}
}
