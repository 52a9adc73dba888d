/*
 * Serializable pair of a graph color and a whole-number time.
 */
using UnityEngine;

[System.Serializable]
public class DepthGraphProperties {
	public GraphColor graphColor;
	public int		GraphTime;
}
