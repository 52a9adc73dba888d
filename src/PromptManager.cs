using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Queue of the on-screen interaction prompts, keyed by the GameObject that sent them. The sender
/// holding the prompt of highest priority (lowest Prompt.priority) is the current sender, and all
/// of its prompts are shown, one line each.
/// </summary>
public class PromptManager : MonoBehaviour
{
	private class QueuedPrompt
	{
		public GameObject sender;
		public GamePrompts prompt;
		public bool hasToHoldButton;
		public string additionalText;
	}

	public static PromptManager instance;

	public UILabel promptLabel;
	/// <summary>
	/// Shown while a current prompt needs the button held rather than pressed.
	/// </summary>
	public GameObject holdButtonIcon;

	private PromptMessages promptMessages;
	private readonly List<QueuedPrompt> queue = new List<QueuedPrompt>();
	private GameObject currentSender;

	private void Awake()
	{
		instance = this;
		promptMessages = new PromptMessages();
	}

	/// <summary>
	/// A prompt the sender has already queued is moved to the end with its new values.
	/// </summary>
	public void EnqueuePrompt(GameObject sender, GamePrompts prompt, bool hasToHoldButton = false, string additionalText = "", bool highlightSender = false)
	{
		queue.RemoveAll(queued => queued.sender == sender && queued.prompt == prompt);
		queue.Add(new QueuedPrompt { sender = sender, prompt = prompt, hasToHoldButton = hasToHoldButton, additionalText = additionalText });

		if (highlightSender)
			EnableHighlight(sender);

		ShowPrompts();
	}

	/// <summary>
	/// Removes every prompt of the sender. With showRemaining false the display stays empty until
	/// the next EnqueuePrompt or ResetPreviousPrompts, so a sender that replaces its prompt does not
	/// flash the others in between.
	/// </summary>
	public void DequeuePrompt(GameObject sender, bool removeHighlight = false, bool showRemaining = true)
	{
		queue.RemoveAll(queued => queued.sender == sender);

		if (removeHighlight)
			RemoveHighlight(sender);

		if (showRemaining)
			ShowPrompts();
		else
			HidePrompts();
	}

	/// <summary>
	/// Shows again the prompts still queued from before a HUD or popup took over.
	/// </summary>
	public void ResetPreviousPrompts()
	{
		ShowPrompts();
	}

	public void ResetAndRemovePreviousEquipmentPrompt(GameObject sender)
	{
		DequeuePrompt(sender);
	}

	public bool IsCurrentPromptSender(GameObject sender)
	{
		return currentSender != null && currentSender == sender;
	}

	public void EnableHighlight(GameObject sender)
	{
		sender.GetComponent<InteractableObject>().HighlightInteractableObject();
	}

	public void RemoveHighlight(GameObject sender)
	{
		sender.GetComponent<InteractableObject>().DeHighlightInteractableObject();
	}

	/// <summary>
	/// The prompt's text in the current language; a key missing from the prompt XML is logged and
	/// gives an empty string.
	/// </summary>
	public string GetPlayerMessage(GamePrompts prompt)
	{
		string textID = promptMessages.promptInfo[prompt].textID;
		string text;
		if (LocalizationPrompts.instance.Localized_Data.TryGetValue(textID, out text))
			return text;

		Debug.LogError("Prompt " + textID + " not found in the prompt localization xml");
		return string.Empty;
	}

	private void ShowPrompts()
	{
		// Senders destroyed without dequeuing are dropped.
		queue.RemoveAll(queued => queued.sender == null);

		QueuedPrompt best = null;
		for (int i = 0; i < queue.Count; i++)
		{
			if (best == null || promptMessages.promptInfo[queue[i].prompt].priority <= promptMessages.promptInfo[best.prompt].priority)
				best = queue[i];
		}

		if (best == null)
		{
			HidePrompts();
			return;
		}

		Select(best.sender);
		List<QueuedPrompt> shown = queue.FindAll(queued => queued.sender == currentSender);
		shown.Sort((a, b) => promptMessages.promptInfo[a.prompt].priority.CompareTo(promptMessages.promptInfo[b.prompt].priority));

		StringBuilder text = new StringBuilder();
		bool hold = false;
		for (int i = 0; i < shown.Count; i++)
		{
			if (i > 0)
				text.Append('\n');
			text.Append(GetPlayerMessage(shown[i].prompt));
			if (!string.IsNullOrEmpty(shown[i].additionalText))
				text.Append(' ').Append(shown[i].additionalText);
			hold |= shown[i].hasToHoldButton;
		}

		promptLabel.text = text.ToString();
		NGUITools.SetActive(promptLabel.gameObject, true);
		NGUITools.SetActive(holdButtonIcon, hold);
	}

	private void HidePrompts()
	{
		Select(null);
		NGUITools.SetActive(promptLabel.gameObject, false);
		NGUITools.SetActive(holdButtonIcon, false);
	}

	/// <summary>
	/// The sender of the shown prompts is the interactable object the interact key acts on.
	/// </summary>
	private void Select(GameObject sender)
	{
		if (currentSender == sender)
			return;
		if (currentSender != null && currentSender.GetComponent<InteractableObject>() != null)
			currentSender.GetComponent<InteractableObject>().MarkSelected(false);
		currentSender = sender;
		if (sender != null && sender.GetComponent<InteractableObject>() != null)
			sender.GetComponent<InteractableObject>().MarkSelected(true);
	}
}
