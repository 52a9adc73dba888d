using UnityEngine;

/// <summary>
/// Hacker text chat manager.
/// </summary>
public class HackerTextChatManager : TextChatBase
{
	#region FIELDS

	/// <summary>
	/// The entry label.
	/// </summary>
	public UILabel EntryLabel;
	/// <summary>
	/// The input control.
	/// </summary>
	public UIInput InputControl;

	[SerializeField]
	private SECTR_AudioCue _addChatEntrySound;

	/// <summary>
	/// The instance.
	/// </summary>
	public static HackerTextChatManager instance;
	/// <summary>
	/// The console window.
	/// </summary>
	private ConsoleWindow consoleWindow;
	#endregion // FIELDS

	#region METHODS

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake ()
	{
		instance = this;
		// Needs an object tagged "Console" with a ConsoleWindow at Awake time. Incoming chat lines
		// are written to that console instead of a list on this object.
		consoleWindow = GameObject.FindGameObjectWithTag("Console").GetComponent<ConsoleWindow>();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		InputControl.selectAllTextOnFocus = false;
		NGUITools.SetActive(gameObject, false);
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		if(!IsEnabled)
			return;
		
		if(!InputControl.isSelected)
		{
			InputControl.isSelected = true;
		}
		
		// Key-down here, while the agent side uses key-up.
		if((Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)))
		{
			SubmitMessage();
		}

	}

	/// <summary>
	/// Submits the message.
	/// </summary>
	public void SubmitMessage()
	{
		// Text starting with "/" is never sent from the hacker side. It is simply discarded when
		// chat closes.
		if(!EntryLabel.text.StartsWith(commandString))
		{
			string message = EntryLabel.text;
			if(!message.Equals(string.Empty))
			{
				TextChatMessageManager.instance.ProcessChatMessage(message, PhotonNetwork.playerName, GameInfo.gameRole);

				// Cleared only after a successful send. DisableChat clears the input value in
				// every case.
				EntryLabel.text = string.Empty;
				InputControl.RemoveFocus();
				InputControl.UpdateLabel();
			}
		}
		DisableChat();
	}

	/// <summary>
	/// Adds the new chat entry.
	/// </summary>
	/// <param name="playerMessage">Player message.</param>
	public void AddNewChatEntry(string playerMessage)
	{
		consoleWindow.PostNewLineText(playerMessage);
		JallaTec.Factory.NewWithHighestPriority( _addChatEntrySound, Vector3.zero ).InstantiateAndPlay(null);
	}

	public override void EnableChat()
	{
		if(IsEnabled)
			return;

		// The hacker window is shown only while typing. Received lines go to the console, so this
		// object can stay hidden.
		NGUITools.SetActive(gameObject, true);
		base.EnableChat();

		StartText();
		InputControl.gameObject.SetActive(true);
		InputControl.isSelected = true;
	}

	private void StartText()
	{
		InputControl.label.text = InputControl.value = string.Empty;
	}

	public override void DisableChat()
	{
		base.DisableChat();
		InputControl.label.text = InputControl.value = string.Empty;
		NGUITools.SetActive(gameObject, false);
	}
	#endregion // METHODS
}
