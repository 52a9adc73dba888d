/*
 * Changes the projector light's cookie on every client: ChangeCookie applies it locally and sends
 * an RPC so the others load the same Resources texture.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class BriefingProjectorController : Photon.MonoBehaviour {
	
	public Light projectorLight;
	public static BriefingProjectorController instance;

	
	void Awake () {
		// The most recent Awake overwrites the static instance.
		instance = this;
	}
	
	//Called by briefing controller to show missions
	public void ChangeCookie (string fileName)
	{
		ChangeCookieRPC(fileName);	
		photonView.RPC ("ChangeCookieRPC", PhotonTargets.Others, fileName);
	}
	
	[RPC]
	public void ChangeCookieRPC (string fileName)
	{
		Texture newCookie = (Texture2D)Resources.Load("Textures/ProjectorCookies/"+fileName);
		projectorLight.cookie = newCookie;
	}
	
}
