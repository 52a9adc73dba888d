using UnityEngine;

/// <summary>
/// Scene anchor for the objective marker of one tutorial step (Mission00_Mexico).
/// </summary>
public class TutorialMarker : MonoBehaviour
{
	public string objectiveId;
}
