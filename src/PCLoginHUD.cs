/*
 * Runs an in-game PC login screen. EnableHUD opens it for a PC identified by tag and shows that
 * PC's username. If the PC's interactable is past its Normal hack state, it opens the mail client
 * directly; otherwise it shows the login window. When the PC's network node is hacked, the
 * password is revealed, and HasBeenHacked does the same if hacking finishes while this PC's screen
 * is open. ComparePassword checks the typed text against that password and unlocks the mail client
 * on a match, while Disable, also subscribed to the escape key, clears the fields and hides
 * everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PCLoginHUD : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so other objects can use it only after this object has awakened.
	/// </summary>
	public static PCLoginHUD instance;
	
	private bool _isEnabled;
	
	public UILabel username;
	public UILabel password;		
	public UIInput passwordInput;
	
	public EmailManager emailManager;
	public GameObject passwordMessageGO;
	public GameObject welcomeLogInWindow;
	public UILabel passwordMessageGO_Label;
	
	public UILabel ExplanationLabel;
	
	private string _currentPCTag;
	/// <summary>
	/// Set only where the PC's node is hacked; while it is null or empty, ComparePassword rejects
	/// every input.
	/// </summary>
	private string _currentpassword;
	
	public bool IsEnabled {
		get {
			return _isEnabled;
		}
	}
	
	void Awake ()
	{
		instance  = this;
		
		// Hiding here means the HUD starts closed until EnableHUD is called.
		Disable();
	}
		
	void Start ()
	{
		PlayerControls.instance.EscapeKeyPressedEvent += Disable;
	}	
	
	public void EnableHUD(string currentPCTag)
	{		
		_isEnabled = true;
		
		NGUITools.SetActive(gameObject, true);
		
		ExplanationLabel.text = LocalizationGUI.instance.Localized_Data["Email_Default_Text"];
		
		_currentPCTag = currentPCTag;
		
		NetworkViewIconInfoPC networkViewIconInfoPC = (NetworkViewIconInfoPC)FindNetworkViewHelper.GetRelatedNetworkIcon(currentPCTag);		
		if(networkViewIconInfoPC == null)
		{
			Debug.LogError("PC Node with tag: " + currentPCTag + " not found in the current level networkview");
		}
		
		if(MissionControllerManager.instance != null)
		{
			MissionControllerManager.instance.HighlightIconFromConversation(currentPCTag);
		}
		
		username.text = networkViewIconInfoPC.userName;
		
		PCInteractableObject pcInteractableObject = MiscUtils.GetFirstInteractableObjectByTag<PCInteractableObject>(currentPCTag);
		// Any hack state other than Normal skips the login step entirely.
		if(pcInteractableObject.HackState == PCInteractableObject.PCHackStates.Normal)
		{			
			NGUITools.SetActive(emailManager.gameObject, false);			
			NGUITools.SetActive(welcomeLogInWindow, true);					
			
			if(networkViewIconInfoPC.nodeState == NetworkViewIconInfo.NodeState.Hacked)
			{						
				_currentpassword = networkViewIconInfoPC.GetPCPassword();
				NGUITools.SetActive(passwordMessageGO, true);
				passwordMessageGO_Label.text = "Password: " + _currentpassword;
			}			
		}
		else{
			NGUITools.SetActive(passwordMessageGO, false);
			EnableMailClient(username.text);
		}		
		
		ObjectiveMessageScreen.instance.EnableObjectives();
	}
	
	public void HasBeenHacked(string pcTag)
	{
		// Ignores hacks of other PCs and any that finish while the screen is closed.
		if(pcTag == _currentPCTag && IsEnabled)
		{
			NetworkViewIconInfoPC networkViewIconInfoPC = (NetworkViewIconInfoPC)FindNetworkViewHelper.GetRelatedNetworkIcon(pcTag);
			_currentpassword = networkViewIconInfoPC.GetPCPassword();
			NGUITools.SetActive(passwordMessageGO, true);
			passwordMessageGO_Label.text = "Password: " + _currentpassword;
		}
	}
	
	public void Disable()
	{
		emailManager.DestroyInboxEmails();
		
		_isEnabled = false;
		_currentPCTag = string.Empty;
				
		username.text = string.Empty;
		password.text = string.Empty;
		NGUITools.SetActive(gameObject, false);
		
		NGUITools.SetActive(passwordMessageGO, false);
		
		StopCoroutine("ResetFeedbackBack");
	}
	
	public void ComparePassword()
	{
		if(!string.IsNullOrEmpty(_currentpassword))
		{
			Debug.LogError("_currentpassword: " + _currentpassword);
			Debug.LogError("password.text: " + password.text);
			
			// Trailing carriage returns or newlines on either value would otherwise make an exact
			// match fail; the trimmed input is written back to the label.
			_currentpassword = _currentpassword.TrimEnd('\r', '\n');
			password.text = password.text.TrimEnd('\r', '\n');
			
			string passwordTextTrimmed = password.text;
			if(passwordTextTrimmed == _currentpassword)
			{					
				NGUITools.SetActive(passwordMessageGO, false);
				EnableMailClient(username.text);
			}
			else{
				WrongPassword();
			}
		}
		else{
			WrongPassword();
		}
	}
	
	void WrongPassword()
	{
		password.text = string.Empty;
		ExplanationLabel.text = LocalizationGUI.instance.Localized_Data["Email_Password_Error"];
		// Stopping first restarts the two-second timer on each wrong attempt, so two failures one
		// second apart restore the default text two seconds after the second.
		StopCoroutine("ResetFeedbackBack");
		StartCoroutine("ResetFeedbackBack");
	}
	
	public IEnumerator ResetFeedbackBack()
	{
		yield return new WaitForSeconds(2.0f);
		ExplanationLabel.text = LocalizationGUI.instance.Localized_Data["Email_Default_Text"];
	}
	
	void EnableMailClient(string username)
	{
		Debug.LogError("Enable Mail Client");
		NGUITools.SetActive(emailManager.gameObject, true);			
		NGUITools.SetActive(welcomeLogInWindow, false);		
		emailManager.InitInbox(username);
	}
}
