/*
 * Activates or deactivates the assigned join button object on request.
 */
using UnityEngine;

public class ShowHideJoinGame : MonoBehaviour
{
	public GameObject joinButtonGameObject;

	public void ShowJoinGameButton()
	{
		this.joinButtonGameObject.SetActive(true);
	}

	public void HideJoinGameButton()
	{
		this.joinButtonGameObject.SetActive(false);
	}
}
