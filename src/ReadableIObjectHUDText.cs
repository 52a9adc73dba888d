/*
 * Popup view for readable objects. Show activates it, fills the title and body labels and plays
 * the show sound; Hide deactivates it and plays the hide sound. Both sounds play at highest
 * priority through the SFX audio bus.
 */
using UnityEngine;

public class ReadableIObjectHUDText : MonoBehaviour {
	public UILabel label_Title;
	public UILabel label_bodyText;
	[SerializeField]
	private SECTR_AudioCue _showPopupSound = null;
	[SerializeField]
	private SECTR_AudioCue _hidePopupSound = null;

	public GameObject buttonAccept;

	public void Show(string title, string bodyText)
	{
		NGUITools.SetActive(gameObject, true);
		label_Title.text = title;
		label_bodyText.text = bodyText;

        JallaTec.Factory.NewWithHighestPriority(_showPopupSound, Vector3.zero, null)
					.SetAudioBus(AudioBusManager.GetSFXBus())
					.InstantiateAndPlay(null);
	}

	public void Hide()
	{
		NGUITools.SetActive(gameObject, false);

        JallaTec.Factory.NewWithHighestPriority(_hidePopupSound, Vector3.zero, null)
					.SetAudioBus(AudioBusManager.GetSFXBus())
					.InstantiateAndPlay(null);
	}
}
