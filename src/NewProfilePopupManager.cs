/*
 * Wraps a PopupController as the new-profile dialog. Awake routes its first button to OK handling,
 * and its second button and dismiss to CancelPressedEvent. OK raises OKPressedEvent with the
 * trimmed input only if ProfileManager accepts the name and it differs from the label's starting
 * text. Update applies the same test to enable the OK button every frame. Activate shows the popup
 * with or without cancel and picks the button set to drive.
 */
using UnityEngine;

public class NewProfilePopupManager : MonoBehaviour
{
	public delegate void OKButtonHandler(string inputText);

	public event OKButtonHandler OKPressedEvent;

	public delegate void CancelKeyHandler();

	public event CancelKeyHandler CancelPressedEvent;

	public PopupController popupControlller;
	public UILabel inputField;

	/// <summary>
	/// The input label's text captured in Start; a name equal to it is refused as if it were empty.
	/// </summary>
	private string defaultValue;
	private PopupButtons associatedPopupButtons;

	private void Awake()
	{
		if(!AssertReferences())
		{
			return;
		}

		popupControlller.FirstButtonPressedEvent += OkButtonPressedEvent;
		popupControlller.SecondButtonPressedEvent += OnCancelButtonPressedEvent;
		popupControlller.OnDismiss += OnCancelButtonPressedEvent;
	}

	private void OnCancelButtonPressedEvent()
	{
		if(CancelPressedEvent != null)
		{
			CancelPressedEvent();
		}
	}

	private bool IsProfileNameValid(string potentialName)
	{
		return ProfileManager.IsProfileNameValid(potentialName) && !potentialName.Equals(defaultValue);
	}

	public void OkButtonPressedEvent()
	{
		//We don't want to allow empty strings
		if (!IsProfileNameValid(inputField.text))
		{
			return;
		}

		//We did not subscribe correctly, don't do anything then
		if (OKPressedEvent != null)
		{
			OKPressedEvent(inputField.text.Trim());
		}
	}
	
	private void Start()
	{
		if(!AssertReferences())
		{
			return;
		}

		defaultValue = inputField.text;
	}

	private void OnEnable()
	{
		AssertReferences();
	}

	private void Update()
	{
		//If the trim.empty is true, we dont want to allow the ok button
		associatedPopupButtons.SetOKButtonActive(IsProfileNameValid(inputField.text));
	}

	public void Activate(bool showCancel)
	{
		gameObject.SetActive(true);
		popupControlller.Initalize(showCancel? PopupButton.Two : PopupButton.One, showCancel, PopupBlock.Tinted, false, true, true);
		associatedPopupButtons = (showCancel
			? popupControlller.buttonOK_Cancel
			: popupControlller.buttonOK).GetComponent<PopupButtons>();
	}

	public void MakeInactive()
	{
		gameObject.SetActive(false);
	}

	//Against null reference exceptions in the popupcontroller version of the popup
	private bool AssertReferences()
	{
		if(popupControlller == null || inputField == null)
		{
			Debug.LogError("NewProfilePopupManager is not set correctly, popupControlller or inputField is null");
			gameObject.SetActive(false);
			return false;
		}
		return true;
	}
}
