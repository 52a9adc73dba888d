using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The full-screen message that ends a mission, for success or failure. The text is typed
/// character by character; ScreenHasFinished fires once it has stayed on screen for
/// timeOnScreen, and its subscribers then reload the level or run the evaluation.
/// </summary>
[RequireComponent(typeof(TypeOnScreenHelper))]
public class MissionDoneScreenManager : MonoBehaviour
{
	public enum ScreenReason
	{
		MissionCompleted,
		KilledVIP,
		CoverBlown,
		KatyaKilled,
		KatyaArrested,
		TutorialGuard,
		TutorialCamera,
		TutorialAlarm
	}

	public delegate void ScreenHasFinishedHandler();
	public event ScreenHasFinishedHandler ScreenHasFinished;

	public Action<MissionDoneScreenManager, ScreenReason> OnDoneScreenInitiated;
	public Action<MissionDoneScreenManager> OnCharacterTyped;

	public static MissionDoneScreenManager instance;

	public GameObject screen;
	public UILabel label;
	public float timeToType = 2f;
	public float timeOnScreen = 3f;

	private TypeOnScreenHelper typeOnScreenHelper;

	void Awake()
	{
		instance = this;
		typeOnScreenHelper = GetComponent<TypeOnScreenHelper>();
		typeOnScreenHelper.OnCharacterTyped = delegate
		{
			if (OnCharacterTyped != null)
			{
				OnCharacterTyped(this);
			}
		};
		typeOnScreenHelper.FinishedTyping += delegate
		{
			StartCoroutine(FinishAfterTimeOnScreen());
		};
	}

	/// <summary>
	/// The text is the localized entry named after the reason.
	/// </summary>
	public void EnableScreen(ScreenReason reason)
	{
		NGUITools.SetActive(screen, true);

		if (OnDoneScreenInitiated != null)
		{
			OnDoneScreenInitiated(this, reason);
		}

		typeOnScreenHelper.StartTyping(label, LocalizationGUI.instance.GetLocalizedText(reason.ToString()), timeToType);
	}

	public void DisableScreen()
	{
		NGUITools.SetActive(screen, false);
	}

	IEnumerator FinishAfterTimeOnScreen()
	{
		yield return new WaitForSeconds(timeOnScreen);
		if (ScreenHasFinished != null)
		{
			ScreenHasFinished();
		}
	}
}
