using UnityEngine;

/// <summary>
/// The button that opens the password nuker tool; the tool is made from its prefab on the first
/// click and kept in hackingToy.
/// </summary>
public class OpenPasswordNuker : MonoBehaviour
{
	public GameObject passwordNukerPrefab;
	public GameObject hackingToy;

	void OnClick()
	{
		if (hackingToy == null)
		{
			hackingToy = NGUITools.AddChild(gameObject, passwordNukerPrefab);
		}
		NGUITools.SetActive(hackingToy, true);
		HackersControls.instance.ChangeToView(MC_View.PasswordNuker);
	}
}
