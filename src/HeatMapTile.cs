/*
 * Holds a heat map tile's ID; its Start and mouse-enter handlers are empty.
 */
using UnityEngine;

public class HeatMapTile : MonoBehaviour
{
	public int tileID;

	private void Start()
	{
	}

	private void OnMouseEnter()
	{
	}
}
