/*
 * Base logic for one tutorial objective: it owns a popup prompt window, keeps started, finished
 * and fading flags plus a tick counter, and raises events that let listeners follow the objective.
 * Subclasses show a prompt from OnStart or Check_HasEnteredTrigger, call AnnounceLogicStarted,
 * then test their goal in RunTimer. Timer runs RunTimer on each outside call while the objective
 * is unfinished, not fading and owned by the local player's role. FinishAfterFadeOut fades the
 * window through MissionObjectiveManager, then Finish closes it and raises Finished; Abort closes
 * without that event, and Dispose destroys the window at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialObjectiveLogic : System.IDisposable
{
	public delegate void FinishedHandler ();
	
	public delegate void SkippedHandler ();
	
	public delegate void CreatedPromptHandler (PromptProperties promptProperties);
	
	public delegate void ClosedPromptHandler ();
	
	public delegate void ObjectiveStartedHandler (string objectiveId);
	
	
	/// <summary>
	/// Reverses any comparer by swapping its arguments, so with the default int comparer Compare(1,
	/// 2) returns a positive value and a sort yields descending order.
	/// </summary>
	public sealed class ReverseComparer<T> : IComparer<T>
	{
		private readonly IComparer<T> original;
		
		public ReverseComparer(IComparer<T> original)
		{
			this.original = original;
		}

		public int Compare(T left, T right)
		{
			return original.Compare(right, left);
		}
	}
	
	/// <summary>
	/// Bundles a prompt's button type, text tag and icons for CreatedPrompt listeners and for
	/// CreatePrompt(PromptProperties); width and counter are not kept, so a replay uses Normal
	/// width and count 0, which shows no counter.
	/// </summary>
	public class PromptProperties
	{
		public PopupButton buttonType;
		public string xmlTag;
		public string firstIconSprite;
		public string secondIconSprite;

		public PromptProperties(PopupButton buttonType, string xmlTag, string firstIconSprite = "", string secondIconSprite = "")
		{
			this.buttonType = buttonType;
			this.xmlTag = xmlTag;
			this.firstIconSprite = firstIconSprite;
			this.secondIconSprite = secondIconSprite;
		}
	}	
	
	/// <summary>
	/// Seconds for both the fade-in in CreatePrompt and the fade-out in FadeOut.
	/// </summary>
	private const float FADE_TIME = 0.15f;
	private const float MIN_ALPHA = 0.0f;
	private const float MAX_ALPHA = 1.0f;
	
	public event FinishedHandler Finished;
	
	public event SkippedHandler SkippedTutorial;
	
	public event CreatedPromptHandler CreatedPrompt;
	
	public event ClosedPromptHandler ClosedPrompt;
	
	public event ObjectiveStartedHandler ObjectiveStarted;
	
	protected Objective.Owner associatedOwner;
	
	protected string objectiveId;
	
	private GameObject popupWindow;
	
	protected PopupControllerTutorial popupController;
	
	protected bool hasFinished = false;
	
	protected bool hasStarted = false;
	
	public bool HasStarted
	{
		get
		{
			return hasStarted;
		}
	}
	
	/// <summary>
	/// Not measured time: each RunTimer call adds a fixed 0.02, whatever the real interval between
	/// Timer calls.
	/// </summary>
	protected float timeActive = 0.0f;
	
	/// <summary>
	/// Set while a fade-out runs so Timer skips RunTimer and its goal checks don't fire again;
	/// PromptClosed clears it.
	/// </summary>
	protected bool isFading = false;
	
	/// <summary>
	/// Counter values are read once at construction; CreatePrompt only shows them when the current
	/// number is above zero.
	/// </summary>
	protected int currentCounterNr = 0;
	
	protected int maxCounterNr = 0;
	
	public TutorialObjectiveLogic (Objective.Owner owner, string objectiveId)
	{
		this.associatedOwner = owner;
		this.objectiveId = objectiveId;
		
		// Agent objectives enable silhouettes for their own id, except for the one id excluded
		// here.
		if(owner == Objective.Owner.Agent && objectiveId != "7f7960c2-d764-40be-a41f-7be07bc02c83")
			SilhouetteManager.instance.EnablePerObjective(objectiveId);
				
		currentCounterNr = Mission00_Mexico.GetCurrentObjectiveCountNumber(objectiveId);
		maxCounterNr = Mission00_Mexico.GetTotalObjectiveCountPerRole(owner);
	}
	
	public virtual void OnStart ()
	{
		
	}
	
	public virtual bool FulfillsFinishCondition ()
	{
		return false;
	}
	
	protected virtual void AnnounceLogicStarted ()
	{
		hasStarted = true;
		if (ObjectiveStarted != null)
			ObjectiveStarted (objectiveId);
	}
	
	public void Timer ()
	{
		if(!hasFinished && !isFading && IsAssociatedOwnerActive())
			RunTimer();
	}
	
	/// <summary>
	/// Agent role matches Agent objectives and MC role matches Hacker objectives; Both objectives
	/// count as active in either role.
	/// </summary>
	private bool IsAssociatedOwnerActive ()
	{
		return (GameInfo.gameRole == GameRole.Agent && associatedOwner == Objective.Owner.Agent)
			|| (GameInfo.gameRole == GameRole.MC && associatedOwner == Objective.Owner.Hacker)
			|| associatedOwner == Objective.Owner.Both;
	}
	
	protected virtual void RunTimer ()
	{
		timeActive += 0.02f;
	}
	
	public virtual void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{
		// The shown overrides all call this first, so every trigger passed in is marked
		// deactivated before the subclass checks run.
		objectiveTrigger.IsDeactivated = true;
	}
	
	public virtual void Finish ()
	{
		// Setting hasFinished before ClosePrompt keeps it from calling PromptClosed, so only
		// Finished, not ClosedPrompt, is raised.
		hasFinished = true;
		ClosePrompt();
		FireFinishedEvent();
	}
	
	public virtual void FinishAfterFadeOut ()
	{
		if(!hasFinished)
		{
			// Marking finished before the fade stops Timer, so goal checks that stay true on later
			// ticks can't start a second fade; Finish runs when the fade completes.
			hasFinished = true;
			FadeOut( new EventDelegate(Finish) );
		}
	}
	
	public virtual void ClosePromptAfterFadeOut ()
	{	
		FadeOut( new EventDelegate(ClosePrompt) );
	}
	
	public virtual void FadeOut (EventDelegate toCallAfterFadeOut)
	{
		isFading = true;
		
		if(popupWindow != null)
		{
			TweenAlpha tweenAlpha = TweenAlpha.Begin(popupWindow.gameObject, FADE_TIME, MIN_ALPHA);
			MissionObjectiveManager.instance.OnFadeOutFinished(tweenAlpha, toCallAfterFadeOut);
		}
		else
		{
			// With no window the callback runs at once, so the objective still finishes or closes,
			// just without a fade.
			Debug.LogWarning("This should be a special case, popup window was " + popupWindow + " and this is " + GetType());
			toCallAfterFadeOut.Execute();
		}
	}
	
	protected void FireFinishedEvent ()
	{
		if(Finished != null)
			Finished ();
	}
	
	public void Abort ()
	{
		// Same as Finish without raising Finished; hasFinished also suppresses ClosedPrompt.
		hasFinished = true;
		ClosePrompt();
	}
	
	public virtual void CreatePrompt (PromptProperties promptProperties)
	{
		CreatePrompt (promptProperties.buttonType, promptProperties.xmlTag, promptProperties.firstIconSprite, promptProperties.secondIconSprite);
	}
	
	public virtual void CreatePrompt (PopupButton buttonType, string xmlTag, string firstIconSprite = "", string secondIconSprite = "", PopupBackgroundTutorial.BackgroundWidth backgroundWidth = PopupBackgroundTutorial.BackgroundWidth.Normal, int currentCount = 0, int maxCount = 0)
	{
		// Hacker prompts are placed at and parented under DebugMissionController; other owners get
		// a free-standing window.
		if(associatedOwner == Objective.Owner.Hacker)
		{
			popupWindow = (GameObject) Object.Instantiate(Resources.Load("TutorialWindowHacker", typeof(GameObject)), DebugMissionController.instance.transform.position, Quaternion.identity);
			popupWindow.transform.parent = DebugMissionController.instance.transform;
		}
		else
			popupWindow = (GameObject) Object.Instantiate(Resources.Load("TutorialWindow", typeof(GameObject)));
		
		// The window starts transparent and fades in to full alpha further down.
		popupWindow.GetComponent<UIPanel>().alpha = MIN_ALPHA;
		popupController = popupWindow.GetComponent<PopupControllerTutorial>();
		popupController.Initalize(buttonType, false, PopupBlock.None, false, true, true);
		// The first button only disables the buttons; the second button and dismissing both close
		// the prompt.
		popupController.FirstButtonPressedEvent += OkButtonPressedEvent;
		popupController.SecondButtonPressedEvent += OnCancelButtonPressedEvent;
		popupController.OnDismiss += OnCancelButtonPressedEvent;		
		
		popupController.UiLabel.text = TutorialLocalization.GetFormattedText(xmlTag);			
		for(int i = 0; i < popupController.buttonsConfirmation.Length; i++)
			popupController.buttonsConfirmation[i].text = TutorialLocalization.GetFormattedText(TutorialLocalization.BUTTON_XML_CONFIRM);
		for(int i = 0; i < popupController.buttonsDecline.Length; i++)
			popupController.buttonsDecline[i].text = TutorialLocalization.GetFormattedText(TutorialLocalization.BUTTON_XML_DECLINE);
		
		// A first sprite alone gives one icon, both give two, and an empty first sprite gives none
		// even if the second is set.
		if(firstIconSprite != "" && secondIconSprite == "")
			popupController.SetSingleIcon(true, firstIconSprite);
		else if(firstIconSprite != "" && secondIconSprite != "")
			popupController.SetDoubleIcons(true, firstIconSprite, secondIconSprite);
		
		// For example 3 of 8 shows a counter, while a current count of 0 shows none.
		if(currentCount > 0)
			popupController.SetCounter(currentCount, maxCount);
		
		TweenAlpha.Begin(popupController.gameObject, FADE_TIME, MAX_ALPHA);
		// The prompt is hidden at once if the local role does not own this objective.
		SetPromptActive(IsAssociatedOwnerActive());
		
		if(CreatedPrompt != null)
			CreatedPrompt (new PromptProperties(buttonType, xmlTag, firstIconSprite, secondIconSprite));
	}
	
	protected virtual void OkButtonPressedEvent ()
	{
		popupController.DisableButtons();
	}
	
	protected virtual void OnCancelButtonPressedEvent ()
	{
		popupController.DisableButtons();
		ClosePrompt();
	}
	
	public virtual void ClosePrompt ()
	{
		if(popupWindow != null)
		{
			if(popupController != null)
			{
				popupController.FirstButtonPressedEvent -= OkButtonPressedEvent;
				popupController.SecondButtonPressedEvent -= OnCancelButtonPressedEvent;
				popupController = null;
			}
			
			Object.Destroy(popupWindow);
			// ClosedPrompt is raised only for closes before the objective finishes, such as a step
			// change or a cancel.
			if(!hasFinished)
				PromptClosed();
		}
	}
	
	public virtual void PromptClosed ()
	{
		// Clears the flag set by a fade-out so Timer resumes for the next step.
		if(isFading)
			isFading = false;

		if(ClosedPrompt != null)
			ClosedPrompt ();
	}
	
	protected virtual void SetPromptActive (bool active)
	{
		if(popupWindow != null)
			popupWindow.SetActive(active);
	}
	
	/// <summary>
	/// Shows Hacker prompts only in hacker view when playing MC and Agent prompts only outside it
	/// when playing Agent; a Both-owned prompt is hidden by this check.
	/// </summary>
	public virtual void PlayerSwitchedRole (bool isHackerViewActive)
	{
		SetPromptActive((isHackerViewActive && associatedOwner == Objective.Owner.Hacker && GameInfo.gameRole == GameRole.MC)
			|| (!isHackerViewActive && associatedOwner == Objective.Owner.Agent && GameInfo.gameRole == GameRole.Agent));
	}
	
	public virtual void SkipTutorial ()
	{
		if(SkippedTutorial != null)	
			SkippedTutorial ();
	}
	
	public virtual void Dispose ()
	{
		// DestroyImmediate removes the window right away rather than at frame end.
		if(popupWindow != null)
			Object.DestroyImmediate(popupWindow);
	}
}
