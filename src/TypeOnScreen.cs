using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Types a text on screen letter by letter, keeps it up and then fades it out: the mission intro's
/// place, date and time, and the conversations' TypeText nodes.
/// </summary>
public class TypeOnScreen : MonoBehaviour
{
	public UILabel label;
	public float secondsPerCharacter = 0.05f;
	public float fadeOutTime = 1f;

	public Action<TypeOnScreen> OnTypingStarted;
	public Action<TypeOnScreen> OnCharacterTyped;

	private TypeOnScreenHelper _typingHelper;

	private void Awake()
	{
		_typingHelper = gameObject.AddMissingComponent<TypeOnScreenHelper>();
		_typingHelper.OnCharacterTyped += CharacterTyped;
	}

	/// <summary>
	/// The text starts to fade fadeOutDelay seconds after typing starts; typing ends by then.
	/// </summary>
	public void TypeText(string text, float fadeOutDelay)
	{
		StopAllCoroutines();
		StartCoroutine(ShowText(text, fadeOutDelay));
	}

	private IEnumerator ShowText(string text, float fadeOutDelay)
	{
		label.alpha = 1f;
		if (OnTypingStarted != null)
		{
			OnTypingStarted(this);
		}
		_typingHelper.StartTyping(label, text, Mathf.Min(text.Length * secondsPerCharacter, fadeOutDelay));

		yield return new WaitForSeconds(fadeOutDelay);
		UIUtil.StartAlphaFade(label, 1f, 0f, fadeOutTime);
	}

	private void CharacterTyped(TypeOnScreenHelper typingHelper)
	{
		if (OnCharacterTyped != null)
		{
			OnCharacterTyped(this);
		}
	}
}
