using UnityEngine;

/// <summary>
/// The agent's radar camera: once Init has found the player, it keeps its place above the player,
/// at the height it had over them then.
/// </summary>
public class CameraPlayerFollow : MonoBehaviour
{
	private Transform player;
	private float height;

	public void Init()
	{
		GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
		if (playerObject != null)
		{
			player = playerObject.transform;
			height = transform.position.y - player.position.y;
		}
	}

	private void LateUpdate()
	{
		if (player == null)
			return;
		transform.position = new Vector3(player.position.x, player.position.y + height, player.position.z);
	}
}
