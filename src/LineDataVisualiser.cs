using UnityEngine;
using Vectrosity;

/// <summary>
/// A line of the tactical map, through points given in this object's space; CameraPreRender draws
/// it. MissionFlowManager.InitVectrosity makes the line.
/// </summary>
public class LineDataVisualiser : MonoBehaviour
{
	public Vector3[] points;
	public Color color = Color.white;
	public Material material;
	public float width = 2f;

	public VectorLine line;

	public void Init()
	{
		line = new VectorLine(name, points, color, material, width, LineType.Continuous, Joins.Fill);
	}
}
