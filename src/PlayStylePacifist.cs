/*
 * Play style that holds until the first AI death reported by the footprint manager. That death
 * clears the flag and removes the handler.
 */
using UnityEngine;

public class PlayStylePacifist : MonoBehaviour, IPlayStyle
{
    private bool isPacifist = true;

    public void Start()
    {
        FootprintManager.instance.AIDiedEvent += OnAiDiedEvent;
    }

    private void OnAiDiedEvent(GameObject sender)
    {
        isPacifist = false;
        PlayStyleTracker.ReportChange("[ff7777]Pacifist[-] aborted, " + sender.name + " is dead");
        CleanUp();
    }


    public bool HasSucceeded()
    {
        return isPacifist;
    }

    public bool IsStillValid()
    {
        return HasSucceeded();
    }

    public void OnDestroy()
    {
        CleanUp();
    }

    /// <summary>
    /// The null check covers the case where the footprint manager is already gone when this
    /// component is destroyed.
    /// </summary>
    private void CleanUp()
    {
        if (FootprintManager.instance != null)
        {
            FootprintManager.instance.AIDiedEvent -= OnAiDiedEvent;
        }
    }
}
