using UnityEngine;
using System.Collections.Generic;
using ProtoHeatMap;

/// <summary>
/// Bakes the AI's heat map for the loaded level: a grid of walkable cells over the area around
/// this object, with the path distance, the line of sight and the visible area between every two
/// cells. HeatMapManager, the sensors, cover and investigations read the cells by index.
/// </summary>
public class HeatMapGenerator : MonoBehaviour
{
	public static HeatMapGenerator instance;

	/// <summary>
	/// Width (x) and depth (y, along z) of the grid, centred on this object.
	/// </summary>
	public Vector2 size = new Vector2(40f, 40f);
	public float cellSize = 2f;
	/// <summary>
	/// Sight lines between cells run at head height.
	/// </summary>
	public float eyeHeight = 1.6f;

	[HideInInspector] public bool isBakedHeatMapLoaded;
	[HideInInspector] public BakedCell[] bakedHeatMap = new BakedCell[0];
	public KDTree kdTree;

	void Awake()
	{
		instance = this;
	}

	public void Load()
	{
		int countX = Mathf.Max(1, Mathf.RoundToInt(size.x / cellSize));
		int countZ = Mathf.Max(1, Mathf.RoundToInt(size.y / cellSize));
		Vector3 corner = transform.position - new Vector3(countX * cellSize, 0f, countZ * cellSize) * 0.5f;
		int[,] gridIndex = new int[countX, countZ];
		List<BakedCell> cells = new List<BakedCell>();
		List<Vector3> nodes = new List<Vector3>();

		// Cells: the grid points the navmesh reaches.
		for (int x = 0; x < countX; x++)
		{
			for (int z = 0; z < countZ; z++)
			{
				Vector3 center = corner + new Vector3((x + 0.5f) * cellSize, 0f, (z + 0.5f) * cellSize);
				NavMeshHit hit;
				if (!NavMesh.SamplePosition(center, out hit, cellSize * 0.5f, -1))
				{
					gridIndex[x, z] = -1;
					continue;
				}
				gridIndex[x, z] = cells.Count;
				BakedCell cell = new BakedCell();
				cell.cellCenter = Serialize(center);
				cell.nodePosition = Serialize(hit.position);
				cell.subCells = new SubCell[] { new SubCell(hit.position, (ushort)cells.Count) };
				cells.Add(cell);
				nodes.Add(hit.position);
			}
		}

		// Neighbours: the walkable cells around each cell.
		for (int x = 0; x < countX; x++)
		{
			for (int z = 0; z < countZ; z++)
			{
				if (gridIndex[x, z] < 0)
					continue;
				List<ushort> neighbors = new List<ushort>();
				for (int nx = Mathf.Max(0, x - 1); nx <= Mathf.Min(countX - 1, x + 1); nx++)
				{
					for (int nz = Mathf.Max(0, z - 1); nz <= Mathf.Min(countZ - 1, z + 1); nz++)
					{
						if ((nx != x || nz != z) && gridIndex[nx, nz] >= 0)
							neighbors.Add((ushort)gridIndex[nx, nz]);
					}
				}
				cells[gridIndex[x, z]].neighborMap = neighbors.ToArray();
			}
		}

		// Distance in whole units of path (255: none or too far) and sight (100: in sight).
		int count = cells.Count;
		int blockVisibility = MiscUtils.MakeLayerMask(new string[] { "Default", "BlockVisibility", "Cover", "Door", "Reflected" });
		for (int i = 0; i < count; i++)
		{
			cells[i].distance = new byte[count];
			cells[i].visibility = new byte[count];
		}
		for (int i = 0; i < count; i++)
		{
			for (int j = i; j < count; j++)
			{
				float length = MiscUtils.PathLength(nodes[i], nodes[j], -1);
				byte distance = (byte)((length < 0f) ? 255 : Mathf.Min(255, Mathf.RoundToInt(length)));
				RaycastHit hit;
				byte visibility = (byte)(Physics.Linecast(nodes[i] + Vector3.up * eyeHeight, nodes[j] + Vector3.up * eyeHeight, out hit, blockVisibility) ? 0 : 100);
				cells[i].distance[j] = cells[j].distance[i] = distance;
				cells[i].visibility[j] = cells[j].visibility[i] = visibility;
			}
		}

		// Visible area: how much of a cell and its neighbours another cell sees, in percent.
		for (int i = 0; i < count; i++)
		{
			cells[i].visibilityArea = new byte[count];
			ushort[] area = cells[i].neighborMap;
			for (int j = 0; j < count; j++)
			{
				int seen = cells[j].visibility[i] > 0 ? 1 : 0;
				for (int k = 0; k < area.Length; k++)
				{
					if (cells[j].visibility[area[k]] > 0)
						seen++;
				}
				cells[i].visibilityArea[j] = (byte)(100 * seen / (area.Length + 1));
			}
		}

		bakedHeatMap = cells.ToArray();
		kdTree = KDTree.MakeFromPoints(nodes.ToArray());
		isBakedHeatMapLoaded = bakedHeatMap.Length > 0;
		Debug.Log("Heat map baked: " + bakedHeatMap.Length + " cells");
	}

	static Vector3Serialize Serialize(Vector3 position)
	{
		return new Vector3Serialize { x = position.x, y = position.y, z = position.z };
	}
}
