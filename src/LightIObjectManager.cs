/*
 * A light interactable with three states (On, Off, Broken), each shown by enabling or disabling
 * child objects. Action toggles between On and Off; HasBeenShot moves the light to Broken once and
 * raises OnDestroyed. Changes go through SwitchStateAndReplicate, which applies the state locally
 * and RPCs it to others in multiplayer, and joining players receive the current state from
 * OnPhotonPlayerConnected. The state is saved and restored as a named enum value.
 */
using UnityEngine;
using EnumOptimization.Generics;

public class LightIObjectManager : InteractableObject, IDestroyable 
{
	public enum LighManagerStates
	{
		On, 
		Off,
		Broken
	}

	public enum SaveLightData
	{
		lightState
	}

	public GameObject brokenLight;
	public GameObject Onlight;
	public GameObject Offlight;

	public LighManagerStates lightInitialState;

	public ParticleSystem brokenParticle;

	/// <summary>
	/// Written only at the end of SwitchState, after the visuals have been updated.
	/// </summary>
	private LighManagerStates currentState;

	public LighManagerStates CurrentState
	{
		get {return currentState;}
	}

	public System.Action<IDestroyable> OnDestroyed 
	{
		get;
		set;
	}

	public void Start()
	{
		type = InteractableObjectType.Light;

		// Applies the initial state locally only; late joiners receive the current state from peers.
		SwitchState((int)lightInitialState);
	}
	
	public override void FirstStart()
	{
	}
	
	public override void InitAfterLoading()
	{
	}

	public override void TriggerActionFromMC(){
	}

	public override void TriggerAction(bool isholding=false)
	{
		Action();
	}

	public override void Action(int aiViewID = -1000)
	{
		switch(currentState)
		{
		case LighManagerStates.Off: SwitchStateAndReplicate(LighManagerStates.On); break;
		case LighManagerStates.On : SwitchStateAndReplicate(LighManagerStates.Off); break;
		// A broken light cannot be toggled back on or off.
		default: Debug.LogError("The light is destroyed"); break;
		}
	}

	public override void SendPromptMessage() {}
	public override void RemovePromptMessage() {}

	public void HasBeenShot()
	{
		// hasBeenDestroyed makes the break count in FootprintManager only once.
		if(!hasBeenDestroyed)
		{
			FootprintManager.instance.IncreaseIObjectBroken(GetType());
			hasBeenDestroyed = true;
			SwitchStateAndReplicate(LighManagerStates.Broken);
		}
	}

	protected void OnPhotonPlayerConnected( PhotonPlayer newPlayer ) 
	{
		// Sends this client's current state directly to the player who just joined.
		photonView.RPC("SwitchState", newPlayer, (int)currentState);
	}


	private void SwitchStateAndReplicate(LighManagerStates newstate)
	{
		SwitchState((int)newstate);

		if(photonView != null){
			if(GameInfo.IsMulti()) {
				photonView.RPC("SwitchState", PhotonTargets.Others, (int)newstate);
			}

		}else Debug.LogError("Wrong light setup, it should have a photonview attached", this);
	}

	[RPC]
	public void SwitchState( int newstateInt )
	{
		// The int is cast without checking; a value outside the enum matches no case and changes
		// no visuals, but it is still stored.
		LighManagerStates statemachine = (LighManagerStates)newstateInt;

		switch(statemachine)
		{
		case LighManagerStates.Broken:
			
			if(brokenLight != null)
				brokenLight.SetActive(true);
			if(Onlight != null)
			{
				// The Light component is disabled as well as its object deactivated, so the light
				// is off even if something later reactivates the object.
				if(Onlight.GetComponentInChildren<Light>() != null)
				{
					Onlight.GetComponentInChildren<Light>().enabled = false;
				}
				Onlight.SetActive(false);
			}
			if(Offlight != null)
				Offlight.SetActive(false);
			if(brokenParticle != null)
				brokenParticle.Play();
			// Listeners are notified only after the broken visuals are in place.
			if(OnDestroyed != null)
				OnDestroyed(this);
			break;
			
		case LighManagerStates.On:
			
			if(brokenLight != null)
				brokenLight.SetActive(false);
			if(Onlight != null)
			{
				Onlight.SetActive(true);
				if(Onlight.GetComponentInChildren<Light>() != null)
				{
					Onlight.GetComponentInChildren<Light>().enabled = true;
				}
			}
			if(Offlight != null)
				Offlight.SetActive(false);
			break;
			
		case LighManagerStates.Off:
			
			if(brokenLight != null)
				brokenLight.SetActive(false);
			if(Onlight != null)
			{
				if(Onlight.GetComponentInChildren<Light>() != null)
				{
					Onlight.GetComponentInChildren<Light>().enabled = false;
				}
				Onlight.SetActive(false);
			}
			if(Offlight != null)
				Offlight.SetActive(true);
			break;
		
		}

		currentState = statemachine;
	}

	public override void SaveData(ref MissionSaveData data)
	{
		base.SaveData(ref data);

		var info = SaveSerialization.GetNewSerializer();
		// Stored under the name of the lightState enum value.
		SaveSerialization.Append(ref info, Enum<SaveLightData>.ToString(SaveLightData.lightState), (System.Enum)currentState);

		SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, info.ToString());
	}
	
	public override void LoadData(SaveDictionary infoIO)
	{
		base.LoadData(infoIO);

		currentState = Enum<LighManagerStates>.Parse(infoIO[Enum<SaveLightData>.ToString(SaveLightData.lightState)], false, true);
		// Keeps lightInitialState in step with the restored state.
		lightInitialState = currentState;
		
		// Replicates the restored state to the other clients too.
		SwitchStateAndReplicate(currentState);
	}
}
