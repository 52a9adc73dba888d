/*
 * Reveals text on a label one character at a time over a given duration, using a coroutine
 * launched by StartTyping. A private flag rejects a new request while a run is active.
 * OnCharacterTyped fires after each character is added, and FinishedTyping fires once the full
 * text is shown.
 */
using System.Collections;
using UnityEngine;

public class TypeOnScreenHelper : MonoBehaviour {
    public delegate void FinishedTypingHandler();
    public event FinishedTypingHandler FinishedTyping;

    public System.Action<TypeOnScreenHelper> OnCharacterTyped;
    private bool isTyping;

    public void StartTyping(UILabel label, string textToDisplay, float timeToType) {
        try {
            if (!isTyping) {
                StartCoroutine(TypeTextCor(label, textToDisplay, timeToType));
            } else {
                Debug.LogWarning("Trying to type on screen multiple times");
            }
        } catch (System.Exception e) {
            Debug.LogError("Exception while trying to start typing: " + e);
        }
    }

    private IEnumerator TypeTextCor(UILabel label, string textToDisplay, float timeToType) {
        if (label == null) {
            Debug.LogError("Trying to type with null label");
            yield break;
        }
        if (string.IsNullOrEmpty(textToDisplay)) {
            Debug.LogError("Trying to type with no text to display");
            yield break;
        }
        // Invalid input ends the coroutine before isTyping is set, so a rejected request never
        // blocks later calls.
        if (timeToType <= 0) {
            Debug.LogError("Trying to type with no time to type, time sent was " + timeToType);
            yield break;
        }

        isTyping = true;

        label.text = string.Empty;

        char[] charactersToType = textToDisplay.ToCharArray();
        int currentlyProcessedIndex = 0;
        // Each character gets an equal share of the time: 12 characters over 3 seconds gives 0.25
        // seconds each.
        float timePerChar = timeToType / (float)charactersToType.Length;

        currentlyProcessedIndex = 0;
        while (currentlyProcessedIndex < charactersToType.Length) {
            label.text += charactersToType[currentlyProcessedIndex];

            if (OnCharacterTyped != null) {
                OnCharacterTyped(this);
            }

            // The wait comes after every character, including the last, so FinishedTyping fires
            // about timeToType after the start.
            yield return new WaitForSeconds(timePerChar);
            currentlyProcessedIndex++;
        }

        isTyping = false;

        if (FinishedTyping != null) {
           FinishedTyping();
        }
    }
}
