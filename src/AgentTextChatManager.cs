/*
 * Runs the in-game chat window for the agent side. Update keeps the input focused while chat is
 * enabled and submits on Enter. SubmitMessage routes the typed line to one of four handlers: the
 * story-variable commands, cheat codes or a normal network chat message. Received lines come back
 * in through AddNewChatEntry. The window stays visible for a fixed time after the last activity
 * and is then hidden by Update.
 */
using UnityEngine;

/// <summary>
/// Agent text chat manager.
/// </summary>
public class AgentTextChatManager : TextChatBase
{
	#region FIELDS

	/// <summary>
	/// The seconds to close.
	/// </summary>
	private const float secondsToClose = 10;
	/// <summary>
	/// The ui text list.
	/// </summary>
	public UITextList UiTextList;
	/// <summary>
	/// The entry label.
	/// </summary>
	public UILabel EntryLabel;
	/// <summary>
	/// The input control.
	/// </summary>
	public UIInput InputControl;

	/// <summary>
	/// The instance.
	/// </summary>
	public static AgentTextChatManager instance;

	/// <summary>
	/// The startime.
	/// </summary>
	private float startime;

	/// <summary>
	/// Found by tag the first time a cheat command is submitted, then reused.
	/// </summary>
	private CheatManager cheatManager;

	[SerializeField]
	private SECTR_AudioCue _addChatEntrySound;
	#endregion // FIELDS

	#region METHODS

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake ()
	{
		// Other classes reach this chat through this static reference, so only one instance should
		// exist in a scene.
		instance = this;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// Both the input and the whole window start hidden. EnableChat or an incoming message
		// shows them again.
		InputControl.selectAllTextOnFocus = false;
		UiTextList.Clear();
		NGUITools.SetActive(InputControl.gameObject, false);
		NGUITools.SetActive(gameObject, false);
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		// The early return before the game starts also stops the auto-close timer from running.
		if(!MissionFlowManager.gameHasStarted)
			return;

		// While chat is closed, the window still shows recent lines until secondsToClose (10 s)
		// have passed since startime. For example, a message that arrives at t = 30 keeps the
		// window up until just after t = 40.
		if(!IsEnabled)
		{
			float seconds = Time.time - startime;
			if(seconds > secondsToClose)
			{
				NGUITools.SetActive(gameObject, false);
			}
			
			return;
		}
		
		// Focus is forced back every frame, so clicking elsewhere does not leave the open chat
		// without a caret.
		if(!InputControl.isSelected)
		{
			InputControl.gameObject.SetActive(true);
			InputControl.isSelected = true;
		}
		
		if((Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return)))
		{
			SubmitMessage();
		}
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable()
	{
		InputControl.isSelected = true;
	}

	/// <summary>
	/// Submits the message.
	/// </summary>
	public void SubmitMessage()
	{
		// Remove any trailing newlines.
		EntryLabel.text = EntryLabel.text.Replace("\n", string.Empty).Replace("\r", string.Empty);

		// The two set commands are checked before the generic commandString branch because both
		// also start with "/". The value's type comes from its text. For example, "/setglobal
		// doorOpen 3" stores int 3, "true" or "false" store a bool, and anything else stores a
		// string.
		if(EntryLabel.text.StartsWith("/setglobal"))
		{
			string[] parsedLine = EntryLabel.text.Split(' ');

			// Split is on single spaces, so an extra or doubled space gives a count other than 3
			// and is rejected.
			if(parsedLine.Length != 3)
			{
				AddNewChatEntry("[FF0000]Invalid syntax for setglobal command![-]");
				// These early returns skip DisableChat, so chat stays enabled after the error line
				// is shown.
				return;
			}

			// Can't hack achievements
			if(parsedLine[1].StartsWith("ACH_"))
			{
				AddNewChatEntry("[FF0000]Nice idea, but you'll have to try marginally harder than that[-]");
				return;
			}

			// set boolean
			if(parsedLine[2] == "true")
			{
				GlobalStoryDictionary.instance.SetVariable (parsedLine[1], true);
				AddNewChatEntry("[007de6]" + parsedLine[1] + " added to global dictionary as BOOL with value TRUE[-]");
			}
			else if(parsedLine[2] == "false")
			{
				GlobalStoryDictionary.instance.SetVariable (parsedLine[1], false);
				AddNewChatEntry("[007de6]" + parsedLine[1] + " added to global dictionary as BOOL with value FALSE[-]");
			}
			else
			{
				int value; 
				bool isNumber = int.TryParse(parsedLine[2], out value);

				// set integer
				if(isNumber)
				{
					GlobalStoryDictionary.instance.SetVariable (parsedLine[1], value);
					AddNewChatEntry("[007de6]" + parsedLine[1] + " added to global dictionary as INT with value " + value + "[-]");
				}
				// set string
				else
				{
					GlobalStoryDictionary.instance.SetVariable (parsedLine[1], parsedLine[2]);
					AddNewChatEntry("[007de6]" + parsedLine[1] + " added to global dictionary as STRING with value " + parsedLine[2] + "[-]");
				}
			}
		}

		else if(EntryLabel.text.StartsWith("/setlocal"))
		{
			string[] parsedLine = EntryLabel.text.Split(' ');
			
			if(parsedLine.Length != 3)
			{
				AddNewChatEntry("[FF0000]Invalid syntax for setlocal command![-]");
				return;
			}
			
			// set boolean
			if(parsedLine[2] == "true")
			{
				LocalStoryDictionary.instance.SetVariable (parsedLine[1], true);
				AddNewChatEntry("[007de6]" + parsedLine[1] + " added to local dictionary as BOOL with value TRUE[-]");
			}
			else if(parsedLine[2] == "false")
			{
				LocalStoryDictionary.instance.SetVariable (parsedLine[1], false);
				AddNewChatEntry("[007de6]" + parsedLine[1] + " added to local dictionary as BOOL with value FALSE[-]");
			}
			else
			{
				int value; 
				bool isNumber = int.TryParse(parsedLine[2], out value);
				
				// set integer
				if(isNumber)
				{
					LocalStoryDictionary.instance.SetVariable (parsedLine[1], value);
					AddNewChatEntry("[007de6]" + parsedLine[1] + " added to local dictionary as INT with value " + value + "[-]");
				}
				// set string
				else
				{
					LocalStoryDictionary.instance.SetVariable (parsedLine[1], parsedLine[2]);
					AddNewChatEntry("[007de6]" + parsedLine[1] + " added to local dictionary as STRING with value " + parsedLine[2] + "[-]");
				}
			}
		}
		else if(EntryLabel.text.StartsWith(commandString))
		{
			// Any other line that starts with "/" is handed to the cheat manager, and its returned
			// text is shown as a chat line.
			if(!EntryLabel.text.Equals(string.Empty))
			{
				if(cheatManager == null)
				{
					cheatManager = GameObject.FindGameObjectWithTag("InfoLevel").GetComponent<CheatManager>();
				}
				AddNewChatEntry(cheatManager.ParseCheatCode(EntryLabel.text));
			}
		}
		else
		{
			// Ordinary text goes to the network, and it appears here only when the RPC delivers it
			// back to this client.
			string message = EntryLabel.text;
			if(!message.Equals(string.Empty))
			{
				TextChatMessageManager.instance.ProcessChatMessage(message, PhotonNetwork.playerName, GameInfo.gameRole);
			}
		}

		// Every branch except the rejected set commands ends here, which closes the input and
		// restarts the close timer.
		DisableChat();
	}

	/// <summary>
	/// Adds the new chat entry.
	/// </summary>
	/// <param name="playerMessage">Player message.</param>
	public void AddNewChatEntry(string playerMessage)
	{
		// Each added line reopens the window and restarts the close countdown.
		EnableTextWindowOnReceivedMessage();
		UiTextList.Add(playerMessage);
		JallaTec.Factory.NewWithHighestPriority( _addChatEntrySound, Vector3.zero ).InstantiateAndPlay(null);
	}

	private void EnableTextWindowOnReceivedMessage()
	{
		// For the MC role this window is never shown by incoming lines.
		if(GameInfo.gameRole != GameRole.MC)
		{
			startime = Time.time;
			NGUITools.SetActive(gameObject, true);
		}
	}

	public override void EnableChat()
	{
		// The guard keeps a second call from clearing text that is already being typed.
		if(IsEnabled)
			return;

		NGUITools.SetActive(InputControl.gameObject, true);

		base.EnableChat();
		InputControl.isSelected = true;
		StartText();
	}

	private void StartText()
	{
		InputControl.label.text = InputControl.value = string.Empty;
	}
	
	public override void DisableChat()
	{
		base.DisableChat();
		InputControl.label.text = InputControl.value = string.Empty;
		NGUITools.SetActive(InputControl.gameObject, false);
		// The timer restarts on close, so the last lines stay visible for 10 s after the player
		// finishes typing.
		startime = Time.time;
	}
	#endregion // METHODS
}
