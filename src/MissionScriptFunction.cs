using UnityEngine;

/// <summary>
/// Script that contains all the mission functions that can be called in an interactable object for mission scripting
/// </summary>
public class MissionScriptFunction : MonoBehaviour
{
    [SerializeField]
    public int indexFunction;
    [SerializeField]
    public string[] function;
    [SerializeField]
    public string prevName;
    [SerializeField]
    public int prevIndex;

    public string GetSelectedFunction()
    {
        // An index past the end wraps to 0 and is saved back; an empty array still throws when
        // indexed.
        if (indexFunction > function.Length - 1)
            indexFunction = 0;
        
        return function[indexFunction];
    }
}
