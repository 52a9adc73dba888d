/*
 * Publishes holdingTime through a static instance assigned in Awake.
 */
using UnityEngine;

public class GameParametersReader : MonoBehaviour
{
	public static GameParametersReader instance;

	public float holdingTime = 0.5f;

	private void Awake()
	{
		GameParametersReader.instance = this;
	}
}
