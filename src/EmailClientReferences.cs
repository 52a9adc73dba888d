using UnityEngine;

/// <summary>
/// The hacker's email client window, the first child of the "HackingTools" object.
/// </summary>
public class EmailClientReferences : MonoBehaviour
{
	public bool IsEmailClientEnabled()
	{
		return gameObject.activeInHierarchy;
	}

	public void DeactivateDesktopInterface()
	{
		NGUITools.SetActive(gameObject, false);
	}

	/// <summary>
	/// The administrator caught the hacker: the client closes.
	/// </summary>
	public void AdminDeactivatesEmailClient()
	{
		if (IsEmailClientEnabled())
		{
			DeactivateDesktopInterface();
		}
	}
}
