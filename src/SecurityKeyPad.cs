/*
 * Runs a security keypad: a player types a code into the shared keypad HUD, and a correct code
 * marks the keypad Hacked and fires TriggerEvent on the objects returned by GetEventObjects.
 * Keypads that share a tag are kept in step: the master client settles one code and sends it to
 * other clients with a buffered RPC, and Action copies the new state to every same-tag keypad.
 * When the keypad object carries its own DoorManager, that component stays disabled until a hack
 * or destroy hands control to it and the keypad component removes itself. The keypad also answers
 * spy tagging by posting its code to the agent chat, and saves and loads its code and state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class SecurityKeyPad : InteractableObject, ISpyTaggable
{

	public Light lightComponent ;
	public Collider keypadtrigger;

	/// <summary>
	/// Number of digits generated when keypadCode is empty.
	/// </summary>
	public int passwordLength = 4;
	/// <summary>
	/// A preset code may hold '?' placeholders, each replaced by a random digit; an empty code is
	/// generated whole.
	/// </summary>
	public string keypadCode;

	/// <summary>
	/// Set in FirstStart from the last linked SecurityDoor; SwitchStateFromMC uses it for the
	/// Normal light colour.
	/// </summary>
	private DoorSecurity door ;
	/// <summary>
	/// Set in FirstStart; when true, Hacked and Destroyed go through ChangeToDoorBehaviour instead
	/// of handling the trigger and prompt here.
	/// </summary>
	private bool containsEmbebedSecurityDoor ;
	private List<InteractableObject> iobjectRelatedList ;

	#region SpyTag Implementation


	/// <summary>
	/// True while a success or fail feedback coroutine runs, so Update starts at most one at a
	/// time.
	/// </summary>
	protected bool isShowingMessage = false;
	#endregion
	/// <summary>
	/// True only during the FirstStart call made by ResetKeyPadCode, which makes FirstStart
	/// regenerate the code and reset same-tag keypads.
	/// </summary>
	private bool _resetPassword = false;

	private GameObject spyTagVisualization;

	/// <summary>
	/// Each non-reachable value maps to its own error key in CanBeTagged.
	/// </summary>
	private enum Reachability {
		Reachable,
		Unreachable,
		UntaggableBySpy,
	}

	/// <summary>
	/// The names of these values are the keys of the saved entries.
	/// </summary>
	private enum SavedKeypadIODate{
		currentKeypadState,
		keypadCode,
		isKeypadShowingMessage
	}

	#region SpyTag Implementation
	protected SpyTagHelper spyTagHelper;
	#endregion

	public SecurityKeyPadStates currentKeyPadState{
		get{ return currentKeyPadStateInt; }
		set{ currentKeyPadStateInt = value;}
	}

	private SecurityKeyPadStates currentKeyPadStateInt ;

	/// <summary>
	/// BeingHacked means the keypad HUD is open and Update is checking the typed input.
	/// </summary>
	public enum SecurityKeyPadStates{
		Normal,
		Destroyed,
		Hacked,
		BeingHacked
	}



	/// <summary>
	/// The SpyTagHelper is added and set up before base.Awake runs. type is set again afterwards,
	/// so it ends as SecurityKeyPad whatever the base sets.
	/// </summary>
	protected override void Awake ()
	{
		type = InteractableObjectType.SecurityKeyPad;

		#region SpyTag Implementation
		if(missionCtrlElements_GO != null)
		{
			// The mission-control object must hold a SetMapIcon among its children (inactive ones
			// included), since the result is used without a null check.
			SetMapIcon setMapIcon = missionCtrlElements_GO.GetComponentsInChildren<SetMapIcon>(true).FirstOrDefault();
			controlMapIconScale = setMapIcon.normalMarker.GetComponent<ControlMapIconScale>();
		}

		spyTagHelper = this.gameObject.AddComponent<SpyTagHelper>();
		// An empty highlightable array is passed on as null.
		GameObject[] tagAlternativeHighlightables = spyTagHighlightableObjects.Length > 0 ? spyTagHighlightableObjects : null;
		spyTagHelper.InitHelper(this, controlMapIconScale, tagAlternativeHighlightables, true);
		#endregion

		base.Awake ();

		iobjectRelatedList = new List<InteractableObject>();
		GenerateTestCode();

		type = InteractableObjectType.SecurityKeyPad;
	}

	/// <summary>
	/// Integer Random.Range excludes its upper bound, so each generated digit is 0 to 8. For
	/// example '12??' may become '1257', and an empty code with passwordLength 4 receives four
	/// random digits.
	/// </summary>
	public void GenerateTestCode(){

		if(keypadCode!=string.Empty){
			char[] chars = keypadCode.ToCharArray();
			for(int i=0; i<chars.Length; i++){
				if(chars[i]=='?'){
					chars[i] = UnityEngine.Random.Range(0,9).ToString()[0] ;
				}
			}
			keypadCode = new string(chars);
		}else{
			for (int i = 0; i < passwordLength; i++){
				keypadCode += UnityEngine.Random.Range(0,9).ToString();
			}
		}
	}

	/// <summary>
	/// The flag must be up during FirstStart so it wipes and regenerates the code; ResetProperties
	/// then re-enables the trigger, sets the light red and the state to Normal, and queues the
	/// prompt again.
	/// </summary>
	public void ResetKeyPadCode()
	{
        RemovePromptMessage(); //Remove Message fro mobject
        _resetPassword = true;
		FirstStart();
        _resetPassword = false;
        ResetProperties();
	}


	private void ResetProperties()
	{
		if(keypadtrigger) keypadtrigger.enabled=true;
		if(lightComponent != null) lightComponent.color = Color.red;
		currentKeyPadState = SecurityKeyPadStates.Normal;
		SendPromptMessage();
	}


	/// <summary>
	/// A DoorManager on this object is disabled so it cannot react before the keypad hands control
	/// over. Otherwise each linked object is checked: a SecurityDoor sets the light red when locked
	/// or green when unlocked, and a linked object on this same object that has a door component is
	/// disabled.
	/// </summary>
	public override void FirstStart(){


		if(_resetPassword){
			keypadCode = string.Empty;
			GenerateTestCode();
		}


		iobjectRelatedList = GetEventObjects();


		//si la KEYPAD CONTIENE COMPONENTE DOORSECURITY u otro IOBJECT DESACTIVAMOS PARA QUE EL EVENTO NO SE TRIGGEE NUEVAMENTE.
		if(GetComponent<DoorManager>() != null){
			containsEmbebedSecurityDoor = true;
			GetComponent<DoorManager>().enabled = false ;
		}else{



			for (int m = 0; m < iobjectRelatedList.Count; m++) {
				var iobject = iobjectRelatedList[m];

				if(iobject!=null){

					//encontramos la puerta para comprobar el estado y colorear
					switch (iobject.type){

					case InteractableObjectType.SecurityDoor:
						door = (DoorSecurity)iobject ;

						if(lightComponent != null){
							if(door.currentDoorSecurityState == DoorSecurityState.Locked){
								lightComponent.color = Color.red;
							}else if(door.currentDoorSecurityState == DoorSecurityState.Unlocked){
								lightComponent.color = Color.green;
							}
						}


						break;
					}

					//Si el evento a disparar contiene una puerta desactivamos ya que los eventos a mandar en este caso no corresponden al disparo de la puerta sino a la apertura o cierre
					if (iobject.gameObject == this.gameObject) {
						if (GetComponent<DoorSecurity> () != null || GetComponent<DoorManager> () != null) {
							containsEmbebedSecurityDoor = true;
							iobject.enabled = false;
						}
					}
				}else{
					// GetComponent returns the first InteractableObject on this object, which may
					// be this keypad or its door component.
					if (GetComponent<DoorSecurity> () != null || GetComponent<DoorManager> () != null) {
						containsEmbebedSecurityDoor = true;
						iobject = GetComponent<InteractableObject>();
						iobject.enabled = false;
					}
				}
			}

		}

        // Only the master client settles the code; other clients receive it through GetKeyPadCode.
        if (PhotonNetwork.player.isMasterClient)
        {

            // The list includes this keypad, since it is also found by the tag search.
            List<SecurityKeyPad> keyPadList = new List<SecurityKeyPad>();
            GameObject[] ios = GameObject.FindGameObjectsWithTag("InteractableObject");
            for (int i = 0; i < ios.Length; i++)
            {
                if (ios[i].GetComponent<SecurityKeyPad>() != null)
                {
                    keyPadList.Add(ios[i].GetComponent<SecurityKeyPad>());
                }
            }

            string _keypadCode = string.Empty;
            for (int i = 0; i < keyPadList.Count; i++)
            {
                // gameObject never equals this component, so this keypad is in the list too: the
                // first keypad with the same tag, maybe this one, supplies the code that all of
                // them take below, even when its code is empty.
                if (keyPadList[i].gameObject != this && keyPadList[i].tag == this.tag)
                {
                    if (keyPadList[i].keypadCode != string.Empty)
                    {
                        _keypadCode = keyPadList[i].keypadCode;
                    }
                    break;
                }
            }

            // Every same-tag keypad, this one included, takes the chosen code, and during a reset
            // each is also returned to Normal. For example, if the first match holds '4821', all
            // same-tag keypads get '4821'.
            for (int i = 0; i < keyPadList.Count; i++)
            {
                if (keyPadList[i].gameObject != this && keyPadList[i].tag == this.tag)
                {
                    if (_resetPassword) keyPadList[i].ResetProperties();
                    keyPadList[i].keypadCode = _keypadCode;
                }
            }



            // A code left empty, or still holding '?', is completed here for this keypad alone,
            // the same way GenerateTestCode does it.
            if (keypadCode != string.Empty)
            {
                char[] chars = keypadCode.ToCharArray();
                List<int> randomvalues = new List<int>();
                for (int i = 0; i < chars.Length; i++)
                {
                    if (chars[i] == '?')
                    {
                        chars[i] = UnityEngine.Random.Range(0, 9).ToString()[0];
                    }
                }
                keypadCode = new string(chars);
            }
            else
            {
                for (int i = 0; i < passwordLength; i++)
                {
                    keypadCode += UnityEngine.Random.Range(0, 9).ToString();
                }
            }
            // OthersBuffered keeps the call on the server, so clients that join later also receive
            // the code.
            NetworkViewLayout.instance.AssignPasswordToDoors(this);

            if (GameInfo.IsMulti())
            {
                photonView.RPC("GetKeyPadCode", PhotonTargets.OthersBuffered, keypadCode);
            }
        }

	}


    /// <summary>
    /// Client side of the code sync: stores the master's code, copies it to the first same-tag
    /// keypad found, which may be this one, and passes this keypad to the network layout.
    /// </summary>
    [RPC]
    void GetKeyPadCode(string keypadCode)
    {
        this.keypadCode = keypadCode;

        List<SecurityKeyPad> keyPadList = new List<SecurityKeyPad>();
        GameObject[] ios = GameObject.FindGameObjectsWithTag("InteractableObject");
        for (int i = 0; i < ios.Length; i++)
        {
            if (ios[i].GetComponent<SecurityKeyPad>() != null)
            {
                keyPadList.Add(ios[i].GetComponent<SecurityKeyPad>());
            }
        }

        for (int i = 0; i < keyPadList.Count; i++)
        {
            if (keyPadList[i].gameObject != this && keyPadList[i].tag == this.tag)
            {
                keyPadList[i].keypadCode = keypadCode;
                break;
            }
        }
        NetworkViewLayout.instance.AssignPasswordToDoors(this);
    }


    /// <summary>
    /// When the state is already Hacked, this keypad's own event fires first. SwitchKeyPadState
    /// then applies the state here, and SetState copies it to every same-tag keypad, this one
    /// included. Destroy in ChangeToDoorBehaviour only takes effect at the end of the frame, so
    /// this loop still runs afterwards.
    /// </summary>
    public override void Action (int aiViewID = -1000)
	{
		if(currentKeyPadState == SecurityKeyPadStates.Hacked){
			TriggerEvent () ;
		}
		// The state is passed by name because SwitchKeyPadState is also an RPC that takes a
		// string.
		SwitchKeyPadState(currentKeyPadState.ToString());

		List<SecurityKeyPad> keyPadList = new List<SecurityKeyPad>();
		GameObject[] ios = GameObject.FindGameObjectsWithTag("InteractableObject");
		for (int i = 0; i < ios.Length; i++)
		{
			if(ios[i].GetComponent<SecurityKeyPad>() != null)
			{
				keyPadList.Add(ios[i].GetComponent<SecurityKeyPad>());
			}
		}

		for(int i = 0 ; i < keyPadList.Count ; i++)
		{
			if(keyPadList[i].gameObject != this && keyPadList[i].tag == this.tag)
			{
				keyPadList[i].SetState(currentKeyPadState);
			}
		}
	}

	private void SetState(SecurityKeyPadStates state){
		currentKeyPadState = state ;
		// Only an Agent in multiplayer forwards the state. The receiver applies it through
		// SetStateInMC, which does not forward it again.
		if(GameInfo.IsMulti() && GameInfo.gameRole == GameRole.Agent){
			photonView.RPC("SetStateInMC", PhotonTargets.Others, (int)state);
		}

		UpdateLightState();
	}


	[RPC] protected void SetStateInMC(int state){
		currentKeyPadState = (SecurityKeyPadStates)state;
		UpdateLightState();
	}

	/// <summary>
	/// A newly joined player receives the master client's current state.
	/// </summary>
	protected override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		base.OnPhotonPlayerConnected(newPlayer);

		if (!PhotonNetwork.isMasterClient) return;
		photonView.RPC("SetStateInMC", PhotonTargets.Others, (int)currentKeyPadState);
	}

	/// <summary>
	/// Updates the light, trigger and prompt only, with no events: Hacked turns the light off and
	/// sets it yellow, Destroyed shows black, Normal shows green. With an embedded door, Hacked and
	/// Destroyed leave the trigger as it is. BeingHacked changes nothing.
	/// </summary>
	private void UpdateLightState(){
		switch(currentKeyPadState)
		{
		case SecurityKeyPadStates.Hacked:
			if(lightComponent != null){
				lightComponent.enabled = false ;
				lightComponent.color = Color.yellow;
			}
			if(!containsEmbebedSecurityDoor){
				if(keypadtrigger)
					keypadtrigger.enabled=false;
				if (GameInfo.gameRole == GameRole.Agent) {
                    RemovePromptMessage(); //Remove Message fro mobject
                }
			}
			break;
		case SecurityKeyPadStates.Destroyed:
			if(lightComponent != null){
				lightComponent.enabled = true ;
				lightComponent.color = Color.black;
			}
			if(!containsEmbebedSecurityDoor){
				if(keypadtrigger)
					keypadtrigger.enabled=false;
				if (GameInfo.gameRole == GameRole.Agent) {
                    RemovePromptMessage(); //Remove Message fro mobject
                }
			}
			break;
		case SecurityKeyPadStates.Normal:
			if(lightComponent != null){
				lightComponent.enabled = true ;
				lightComponent.color = Color.green;
			}
			if(keypadtrigger)
				keypadtrigger.enabled=true;
			if (GameInfo.gameRole == GameRole.Agent) {
                RemovePromptMessage(); //Remove Message fro mobject
            }
			break;
		}
	}


	[RPC]
	private void SwitchKeyPadState(string newKeyPadState){

        // A name that is not a SecurityKeyPadStates value makes Enum.Parse throw.
        SecurityKeyPadStates state = (SecurityKeyPadStates)Enum.Parse(typeof(SecurityKeyPadStates), newKeyPadState);
        currentKeyPadState = state;

		switch(currentKeyPadState)
		{
		// Unlike UpdateLightState, Hacked also fires the door events here, or hands control to the
		// embedded door.
		case SecurityKeyPadStates.Hacked:
			if(lightComponent != null){
				lightComponent.enabled = false ;
				lightComponent.color = Color.yellow;
			}

			if(containsEmbebedSecurityDoor){
				ChangeToDoorBehaviour ();
			}else{
				TriggerDoorEvent();
				if(keypadtrigger)
					keypadtrigger.enabled=false;
				if (GameInfo.gameRole == GameRole.Agent) {
                    RemovePromptMessage(); //Remove Message fro mobject
                }
			}
			break;
		case SecurityKeyPadStates.Destroyed:
			if(lightComponent != null){
				lightComponent.enabled = true ;
				lightComponent.color = Color.black;
			}
			if(containsEmbebedSecurityDoor){
				ChangeToDoorBehaviour();
			}else{
				if(keypadtrigger)
					keypadtrigger.enabled=false;
				if (GameInfo.gameRole == GameRole.Agent) {
                    RemovePromptMessage(); //Remove Message fro mobject
                }
            }
			break;
		case SecurityKeyPadStates.Normal:
			if(lightComponent != null){
				lightComponent.enabled = true ;
				lightComponent.color = Color.green;
			}
			if(keypadtrigger)
				keypadtrigger.enabled=true;
			if (GameInfo.gameRole == GameRole.Agent) {
                RemovePromptMessage(); //Remove Message fro mobject
            }
			break;
		}
	}


	/// <summary>
	/// Fires the door events, hands the in-range and selection state to the DoorManager so it can
	/// show its own prompt, then removes this keypad component from the object.
	/// </summary>
	private void ChangeToDoorBehaviour ()
	{
		InteractableObject doorManager = GetComponent<DoorManager>();
		if(!doorManager.enabled){
			doorManager.enabled = true;
		}
		TriggerDoorEvent();
		if (GameInfo.gameRole == GameRole.Agent) {
            RemovePromptMessage(); //Remove Message fro mobject
        }
	
		doorManager.isPlayerInRange = this.isPlayerInRange;
		doorManager.MarkSelected(isSelected);
		doorManager.SendPromptMessage();
		Destroy (this);

	}

	/// <summary>
	/// Changes visuals and trigger only. In Normal the light follows the linked door, red when
	/// locked and green when unlocked; it keeps its colour when no door was linked.
	/// </summary>
	private void SwitchStateFromMC(){

		switch(currentKeyPadState)
		{
		case SecurityKeyPadStates.Hacked:
			if(lightComponent != null){
				lightComponent.enabled = false ;
				lightComponent.color = Color.yellow;
			}

			if(keypadtrigger != null){
				keypadtrigger.enabled=false;
			}


			break;
		case SecurityKeyPadStates.Destroyed:
			if(lightComponent != null){
				lightComponent.enabled = true ;
				lightComponent.color = Color.black;
			}

			if(keypadtrigger != null){
				keypadtrigger.enabled=false;
			}

			break;
		case SecurityKeyPadStates.Normal:
			Debug.LogError("SecurityKeyPadStates.Normal");
			if(lightComponent != null){
				lightComponent.enabled = true ;
				if(door != null){
					if(door.currentDoorSecurityState == DoorSecurityState.Locked){
						lightComponent.color = Color.red;
					}else if(door.currentDoorSecurityState == DoorSecurityState.Unlocked){
						lightComponent.color = Color.green;
					}
				}
			}
			if(keypadtrigger != null){
				keypadtrigger.enabled=true;
			}
			break;
		}
	}


	/// <summary>
	/// Calls TriggerEvent on each non-null linked object; an empty eventTag only logs.
	/// </summary>
	private void TriggerDoorEvent(){
		Debug.LogError("TriggerEvent: "+eventTag);

		if(eventTag != string.Empty){

			//EVENTO A SALTAR (abrir/cerrar puerta/ ascensor)
			List<InteractableObject> iobjectList = GetEventObjects();
			for (int m = 0; m < iobjectList.Count; m++) {
				var iobject = iobjectList[m];
				if(iobject!=null){
					iobject.TriggerEvent();
				}
			}
		}else{
			Debug.LogError("Event Tag not found");
		}
	}


	/// <summary>
	/// Expects each non-null linked object to be a DoorSecurity and toggles its security state.
	/// </summary>
	private void SwitchDoorSecurityState(){
		Debug.LogError("TriggerEvent: "+eventTag);

		if(eventTag != string.Empty){
			List<InteractableObject> iobjectList = GetEventObjects();
			for (int m = 0; m < iobjectList.Count; m++) {
				var iobject = iobjectList[m];
				if(iobject!=null){
					(iobject as DoorSecurity).SwitchDoorSecurityState();
				}
			}
		}else{
			Debug.LogError("Event Tag not found");
		}
	}


	public override void InitAfterLoading () {
	}

	/// <summary>
	/// Acts only in Normal. Holding the interaction while the hackSecurityKeypads cheat is on hacks
	/// the keypad at once; otherwise the HUD opens and the state becomes BeingHacked, which Update
	/// watches.
	/// </summary>
	public override void TriggerAction (bool isholding = false){

		if (currentKeyPadState == SecurityKeyPadStates.Normal) {
			if (isholding && CheatManager.instance.hackSecurityKeypads) {
				currentKeyPadState = SecurityKeyPadStates.Hacked;
				Action ();
			} else {
				KeyPadNumHUDHandler.instance.ShowKeyPadHUD (this);
				currentKeyPadState = SecurityKeyPadStates.BeingHacked;
			}

		}
	}


	/// <summary>
	/// Nothing is queued when the player is out of range or the keypad is Destroyed or Hacked. In
	/// Normal or BeingHacked, the entry prompt is queued, after a crack prompt when the cheat is
	/// on.
	/// </summary>
	public override void SendPromptMessage(){
		if(!isPlayerInRange){return;}

		if (currentKeyPadState != SecurityKeyPadStates.Destroyed) {
			if (currentKeyPadState != SecurityKeyPadStates.Hacked) {
				if (CheatManager.instance.hackSecurityKeypads) {
					PromptManager.instance.EnqueuePrompt (this.gameObject, GamePrompts.CrackSecurityKeyPad, true, string.Empty, false);
				}
				PromptManager.instance.EnqueuePrompt (this.gameObject, GamePrompts.EnterSecurityKeyPadNumber, false, string.Empty, false);
			}
		}

	}


    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(this.gameObject, false, true);
    }


	/// <summary>
	/// Runs on the Agent only, for the keypad the HUD is showing and only while BeingHacked. An
	/// exact match starts success. A wrong entry counts as a fail only once it is at least as long
	/// as the code: for code '4821', '48' keeps waiting and '4822' fails.
	/// </summary>
	void Update ()
	{
		if (GameInfo.gameRole == GameRole.Agent) {
			if (KeyPadNumHUDHandler.instance.IsVisible && KeyPadNumHUDHandler.instance.CurrentActiveKeyPad == this) {
				if (currentKeyPadState == SecurityKeyPadStates.BeingHacked) {
					if (keypadCode == KeyPadNumHUDHandler.instance.CurrentIntroducedPwd) {
						//Succes
						if (!isShowingMessage) {
							isShowingMessage = true;
							StartCoroutine("ShowSuccess");
						}
					} else {
						if (keypadCode.Length <= KeyPadNumHUDHandler.instance.CurrentIntroducedPwd.Length) {
							//Fail
							if (!isShowingMessage) {
								isShowingMessage = true;
								StartCoroutine("ShowFail");
							}
						}
					}
				}
			}
		}


	}


	/// <summary>
	/// IsGivingFeedBack stays raised for the half-second pause and the one-second message, then the
	/// HUD closes and the keypad is hacked.
	/// </summary>
	private IEnumerator ShowSuccess ()
	{
		KeyPadNumHUDHandler.instance.IsGivingFeedBack = true;
		yield return new WaitForSeconds (0.5F);

		KeyPadNumHUDHandler.instance.ShowFeedbackText (LocalizationGUI.instance.Localized_Data ["KeyPad_ACCEPTED"]);
		KeyPadNumHUDHandler.instance.PlaySuccessSound ();
		yield return new WaitForSeconds (1F);

		KeyPadNumHUDHandler.instance.IsGivingFeedBack = false;
		KeyPadNumHUDHandler.instance.DeactivateKeyPadHUD ();
		UnlockSecurityDoor ();

		isShowingMessage = false;

	}

	/// <summary>
	/// Hacks locally through Action, then has other clients run SwitchKeyPadState with the same
	/// state name.
	/// </summary>
	public void UnlockSecurityDoor(){
		currentKeyPadState = SecurityKeyPadStates.Hacked;
		Action ();
		photonView.RPC ("SwitchKeyPadState", PhotonTargets.Others, currentKeyPadState.ToString());
	}

	/// <summary>
	/// The state is left at BeingHacked, so Update keeps checking the input after the HUD feedback
	/// ends.
	/// </summary>
	private IEnumerator ShowFail ()
	{
		KeyPadNumHUDHandler.instance.IsGivingFeedBack = true;
		yield return new WaitForSeconds (0.5F);

		KeyPadNumHUDHandler.instance.ShowFeedbackText (LocalizationGUI.instance.Localized_Data ["KeyPad_ERROR"]);
		KeyPadNumHUDHandler.instance.PlayErrorSound ();
		yield return new WaitForSeconds (1F);

		KeyPadNumHUDHandler.instance.EndFeedBackAndClean ();
		isShowingMessage = false;



	}







	#region IOObject inherit
	/// <summary>
	/// A Destroyed keypad ignores this; any other state only refreshes visuals and the trigger.
	/// </summary>
	public override void TriggerActionFromMC()
	{
		if(currentKeyPadState != SecurityKeyPadStates.Destroyed)
		{
			SwitchStateFromMC();
		}
	}

	#endregion

	#region Save

	/// <summary>
	/// After the base data, the state, code and feedback flag are written under the
	/// SavedKeypadIODate names as one entry appended to the last ioInfo item.
	/// </summary>
	public override void SaveData(ref MissionSaveData data)
	{
		base.SaveData(ref data);

		System.Text.StringBuilder K_iobjectIO_IO = SaveSerialization.GetNewSerializer();

		SaveSerialization.Append(
			ref K_iobjectIO_IO, 
			EnumOptimization.Generics.Enum<SavedKeypadIODate>.ToString(SavedKeypadIODate.currentKeypadState), 
			(Enum)currentKeyPadState
		);

		SaveSerialization.Append(
			ref K_iobjectIO_IO, 
			EnumOptimization.Generics.Enum<SavedKeypadIODate>.ToString(SavedKeypadIODate.keypadCode), 
			keypadCode
		);

		SaveSerialization.Append(
			ref K_iobjectIO_IO, 
			EnumOptimization.Generics.Enum<SavedKeypadIODate>.ToString(SavedKeypadIODate.isKeypadShowingMessage), 
			isShowingMessage
		);


		SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, K_iobjectIO_IO.ToString());
	}

	public override void LoadData (SaveDictionary infoIO)
	{
		base.LoadData(infoIO);

		// Expects the saved state; a missing or unknown one throws. SetState rebroadcasts the
		// loaded state when hosting.
		keypadCode = infoIO[EnumOptimization.Generics.Enum<SavedKeypadIODate>.ToString(SavedKeypadIODate.keypadCode)];
		// No feedback coroutine and no keypad HUD survive a load, so the flag starts cleared and a
		// keypad saved while its code was being entered starts in Normal again.
		isShowingMessage = false;
		// Parse is called with the saved state name.
		SecurityKeyPadStates loadedState = EnumOptimization.Generics.Enum<SecurityKeyPadStates>.Parse(infoIO[EnumOptimization.Generics.Enum<SavedKeypadIODate>.ToString(SavedKeypadIODate.currentKeypadState)], false, true);
		SetState(loadedState == SecurityKeyPadStates.BeingHacked ? SecurityKeyPadStates.Normal : loadedState);
		UpdateLightState();
	}
	#endregion


	#region SpyTag Implementation
	public virtual void OnTagHoverStart(Vector3 raycastHitPos)
	{
		if(SpyTagHelper.AssertHelperExists(spyTagHelper))
		{
			spyTagHelper.HandleOnTagHoverStart();
		}
	}

	public virtual void OnTagHover(Vector3 raycastHitPos)
	{
		if(SpyTagHelper.AssertHelperExists(spyTagHelper))
		{
			spyTagHelper.HandleOnTagHover();
		}
	}

	public virtual void OnTagHoverFinished()
	{
		if(SpyTagHelper.AssertHelperExists(spyTagHelper))
		{
			spyTagHelper.HandleOnTagHoverFinished();
		}
	}

	/// <summary>
	/// When the request is granted, the hacker icon moves to the network node that shares this
	/// keypad's tag, and the code is posted to the agent chat.
	/// </summary>
	public virtual void OnTagged()
	{
		if(SpyTagHelper.AssertHelperExists(spyTagHelper)){
			spyTagHelper.HandleOnTagged(() => 
				{
					Debug.Log("OnTagged");

					NetworkViewIconInfo hackerNode = NetworkViewLayout.instance.FindNodeWithTag(tag);
					HackersControls.instance.hacker.GetComponent<ShowHackerIcon>().PlaceHacker(hackerNode);
					string localizedAgentName = LocalizationGUI.instance.Localized_Data ["Alnevan"];
					AgentTextChatManager.instance.AddNewChatEntry("[007de6]"+localizedAgentName+": [ffffff]"+keypadCode);
				},
				true,
				SpyTagHelper.TypeOfAction.Request
			);
		}
	}

	/// <summary>
	/// In multiplayer with another player present, tagging is allowed in every state. Otherwise
	/// only a Normal keypad qualifies, and only when the hacker can reach its node. reportMessage
	/// stays null when tagging is allowed or the keypad is not Normal.
	/// </summary>
	public bool CanBeTagged(out string reportMessage)
	{
		reportMessage = null;
		if(GameInfo.IsMulti() && !GameInfo.IsOnlyPlayerInCoop)//Right now host only
		{
			return true;
		}

		bool IsNormalInSuspect = currentKeyPadStateInt == SecurityKeyPadStates.Normal;

		if(!IsNormalInSuspect)
		{
			return false;
		}
		else{
			Reachability hackerReach = ReachableByHacker();
			if(hackerReach == Reachability.UntaggableBySpy)
			{
				reportMessage = "Error_SpyTagKeypadUntaggable";
			}else if(hackerReach == Reachability.Unreachable)
			{
				reportMessage = "Error_SpyTagKeypadUnreachable";
			}
			return (hackerReach == Reachability.Reachable);
		}
	}



	/// <summary>
	/// With no node carrying this tag, the keypad is untaggable. Otherwise it is reachable when its
	/// node is on the hacker's island or on any VPN home node's island: with the hacker on island
	/// 1, the keypad node on 2 and a home node on 2, the result is Reachable.
	/// </summary>
	private Reachability ReachableByHacker()
	{
		NetworkViewIconInfo hackerNode = HackersControls.instance.CurrentHackerNode;
		var relatedNodeToIo = NetworkViewLayout.instance.FindNodeWithTag(tag);
		if(relatedNodeToIo == null)
		{
			return Reachability.UntaggableBySpy;
		}

		bool sameIland = (hackerNode.islandNumber == relatedNodeToIo.islandNumber) || VPNTunneling.instance.HomeNodeList.Any(homeNode => homeNode.islandNumber == relatedNodeToIo.islandNumber);

		return sameIland ? Reachability.Reachable : Reachability.Unreachable;
	}
	#endregion




}
