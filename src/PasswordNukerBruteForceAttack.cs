using System.Collections;
using UnityEngine;

/// <summary>
/// The password nuker tool: each time it opens, it brute-forces the password of the node the
/// hacker stands on, one character at a time, and shows what it has found.
/// </summary>
public class PasswordNukerBruteForceAttack : MonoBehaviour
{
	public static PasswordNukerBruteForceAttack instance;

	public UILabel passwordLabel;
	public float secondsPerCharacter = 0.5f;

	public bool hasFinishedBruteForceAttack;

	public bool IsVisible
	{
		get { return gameObject.activeInHierarchy; }
	}

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		hasFinishedBruteForceAttack = false;
		passwordLabel.text = string.Empty;
		MissionControllerManager.instance.StartPasswordNukerCoroutine(this, new object[] { HackersControls.instance.CurrentHackerNode.GetPassword() });
	}

	/// <summary>
	/// parms: the password to find.
	/// </summary>
	public IEnumerator BruteForceAttack(object[] parms)
	{
		string password = (string)parms[0];
		for (int i = 1; i <= password.Length; i++)
		{
			yield return new WaitForSeconds(secondsPerCharacter);
			passwordLabel.text = password.Substring(0, i);
		}
		hasFinishedBruteForceAttack = true;
	}

	public void ClosePasswordNuker()
	{
		StopCoroutine("BruteForceAttack");
		NGUITools.SetActive(gameObject, false);
		HackersControls.instance.ChangeToView(MC_View.NetworkView);
	}
}
