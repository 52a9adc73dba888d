/*
 * Shows and hides eight readable-document HUD panels through one shared popup. Activate replaces
 * the first bracketed token in the text with the code of a keypad whose tag matches it, remembers
 * the sender and shows the panel mapped to the given readable type. Deactivate runs the sender's
 * after-deactivation action and hides the panel for that sender's type. An Escape press or the
 * start of a dialog closes an open panel through the same handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class ReadableIObjectPopUp : MonoBehaviour
{


	/// <summary>
	/// Assigned in Awake, so scripts that look it up in their own Start find it set; each new
	/// instance replaces the reference.
	/// </summary>
	public static ReadableIObjectPopUp instance;

	public GameObject PostitGO;
	public GameObject DotMatrixGO;
	public GameObject LetterGO;
	public GameObject NotepadGO;
	public GameObject PrintoutGO;
	public GameObject BookGO;
	public GameObject FolderGO;
	public GameObject NewspaperGO;

	/// <summary>
	/// Written only by Activate; Deactivate reads its ReadableIObjectManager to choose the panel to
	/// hide, so Deactivate needs a prior Activate call.
	/// </summary>
	private GameObject previousSender;
	private bool isVisible;

	/// <summary>
	/// Built in Start, so Activate and Deactivate must not run before Start has run.
	/// </summary>
	private Dictionary<ReadableIObjectManager.ReadableObjectType, ReadableIObjectHUDText> _roHudTextsGroupedByType;

	public bool IsVisible
	{
		get
		{
			return isVisible;
		}
	}



	private void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start()
	{
		PlayerControls.instance.EscapeKeyPressedEvent += ClosedWhenEscPressed;
		// Every panel starts hidden, so a panel is only seen after Activate shows it.
		DotMatrixGO.SetActive(false);
		LetterGO.SetActive(false);
		NotepadGO.SetActive(false);
		PostitGO.SetActive(false);
		PrintoutGO.SetActive(false);
		BookGO.SetActive(false);
		FolderGO.SetActive(false);
		NewspaperGO.SetActive(false);
		isVisible = false;

		_roHudTextsGroupedByType = new Dictionary<ReadableIObjectManager.ReadableObjectType, ReadableIObjectHUDText>
		{
			{ReadableIObjectManager.ReadableObjectType.Folder, FolderGO.GetComponent<ReadableIObjectHUDText>()},
			{ReadableIObjectManager.ReadableObjectType.DotMatrix, DotMatrixGO.GetComponent<ReadableIObjectHUDText>()},
			{ReadableIObjectManager.ReadableObjectType.Letter, LetterGO.GetComponent<ReadableIObjectHUDText>()},
			{ReadableIObjectManager.ReadableObjectType.Book, BookGO.GetComponent<ReadableIObjectHUDText>()},
			{ReadableIObjectManager.ReadableObjectType.Notepad, NotepadGO.GetComponent<ReadableIObjectHUDText>()},
			{ReadableIObjectManager.ReadableObjectType.Postit, PostitGO.GetComponent<ReadableIObjectHUDText>()},
			{ReadableIObjectManager.ReadableObjectType.Printout, PrintoutGO.GetComponent<ReadableIObjectHUDText>()},
			{ReadableIObjectManager.ReadableObjectType.Newspaper, NewspaperGO.GetComponent<ReadableIObjectHUDText>()}
		};

		// Entering a dialog closes an open panel the same way Escape does.
		ConversationHandler.instance.EnterDialogEvent += ClosedWhenEscPressed;

	}


	public void Activate(string title, string text, GameObject sender, ReadableIObjectManager.ReadableObjectType readableType)
	{
		//If any interactable object is mentioned by a tag its text will be replaced ny the code.
		try{
			// Only the first bracketed token is processed; later tokens stay as written.
			if(text.Contains("[")){
				// The token spans from the first '[' to the first ']', so 'Door code: [KP1]' gives
				// token '[KP1]' and code 'KP1'. A missing ']', or one before the '[', makes
				// Substring throw; the catch logs it and the text is shown unchanged.
				string token = text.Substring(text.IndexOf("["), (text.IndexOf("]")-text.IndexOf("[")) +1);
				string code = token.Substring(1, (token.Length-2));
				GameObject[] tagedObjects = GameObject.FindGameObjectsWithTag("InteractableObject");
				foreach(GameObject go in tagedObjects){
					var list = go.GetComponents<InteractableObject>();
					for(int i = 0 ; i < list.Length ;i++){
						// The check repeats once per InteractableObject on the object, and break
						// leaves only that inner loop.
						if(go.GetComponent<SecurityKeyPad>()!=null){
							// Matches the bracket text against the keypad's own tag field (which
							// hides the Unity tag), so every keypad sharing that tag yields the same
							// replacement and the first match wins.
							if(code==go.GetComponent<SecurityKeyPad>().tag){
								string newValue = go.GetComponent<SecurityKeyPad>().keypadCode;
								Debug.LogError("Code: "+newValue+" token: "+token);
								// Replace swaps every copy of the token, so a later match finds
								// nothing left to change.
								text = text.Replace(token, newValue);
								break;
							}
						}
					}
				}
			}
		}catch(System.Exception e){
			Debug.LogError(e);
		}

		previousSender = sender;
		isVisible = true;

		// An unmapped type shows nothing, yet isVisible is already true, so the next Escape still
		// runs Deactivate.
		if (_roHudTextsGroupedByType.ContainsKey(readableType))
		{
			_roHudTextsGroupedByType[readableType].Show(title, text);
		}
	}


	public void Deactivate()
	{
		// The panel hidden is chosen by the sender's current readableObjectType, not by the type
		// that was passed to Activate.
		var readableScript = previousSender.GetComponent<ReadableIObjectManager>();
		readableScript.AfterDeactivationAction();

		if (_roHudTextsGroupedByType.ContainsKey(readableScript.readableObjectType))
		{
			_roHudTextsGroupedByType[readableScript.readableObjectType].Hide();
		}

		isVisible = false;
	}

	private void ClosedWhenEscPressed()
	{
		// Skipping this guard would call Deactivate with no panel open.
		if (isVisible)
		{
			Deactivate();
		}
	}


}
