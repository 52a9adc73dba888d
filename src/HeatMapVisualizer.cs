/*
 * Draws the baked heat map as debug geometry: SpawnTiles builds one flat plane per baked cell
 * under a "Tiles" parent, plus optional node markers, and Update, in the editor only, shows or
 * hides them and draws neighbor links or subcell rays around the player's closest cell. Cell data
 * comes from the HeatMapGenerator on the same object and cell lookups from HeatMapManager, so both
 * components must be present.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity stores the chosen inspector value by its number, so reordering these entries changes
/// existing selections.
/// </summary>
public enum HeatMapType
{ Off, Distance, Visibility, Investigation, Combat, Cover, VisibilityArea }

/// <summary>
/// HeatMapVisualizer is responsible for generating all of the visual grid which resembles the heatmap.
/// </summary>
public class HeatMapVisualizer : MonoBehaviour
{
	public bool showTiles = true;
	public bool spawnNodes;
	public bool showNeighbors;
	public bool showSubCells;

	public HeatMapType heatMap;

	public Mesh planeMesh;
	public Material mat;

	private List<GameObject> tiles = null;

	[HideInInspector]
	private Transform tilesParent = null;

	[HideInInspector]
	private Transform nodesParent = null;

	private bool tilesSpawned = false;

	private HeatMapGenerator heatMapGenerator;
	private HeatMapManager heatMapManager;

	void Awake()
	{
		// Multiplayer clients return before fetching components, leaving heatMapGenerator and
		// heatMapManager null.
		if (!GameInfo.isServer && !GameInfo.IsSingle())
			return;

		heatMapGenerator = GetComponent<HeatMapGenerator>();
		heatMapManager = GetComponent<HeatMapManager>();
	}

	void Update()
	{
		if (!Application.isEditor)
			return;

		if (GameInfo.isClient && GameInfo.IsMulti())
			return;

		if (!MissionFlowManager.gameHasStarted)
			return;

		// The neighbor and subcell drawing below indexes into bakedHeatMap, so nothing runs until
		// it is loaded.
		if (!heatMapGenerator.isBakedHeatMapLoaded)
			return;

		if (tilesParent != null)
			tilesParent.gameObject.SetActive(showTiles);

		// Node markers follow showTiles as well; spawnNodes only decides whether they are created.
		if (nodesParent != null)
			nodesParent.gameObject.SetActive(showTiles);


		if (showNeighbors)
		{
			Vector3 playerPosition = GameObject.FindGameObjectWithTag("Player").transform.position;
			int playerCell = heatMapManager.GetClosestCell(playerPosition);

			// Neighbor entries are indices into bakedHeatMap; lines are lifted 0.1 above the node
			// positions so they draw over the tile planes.
			ushort[] neighbors = heatMapGenerator.bakedHeatMap[playerCell].neighborMap;
			Vector3 position = heatMapGenerator.bakedHeatMap[playerCell].nodePosition.ToVector3();

			for (int i = 0; i < neighbors.Length; i++)
			{
				Vector3 nPos = heatMapGenerator.bakedHeatMap[neighbors[i]].nodePosition.ToVector3();
				Debug.DrawLine(Vector3.up * 0.1f + position, Vector3.up * 0.1f + nPos, Color.white);
			}
		}

		if (showSubCells)
		{
			Vector3 playerPosition = GameObject.FindGameObjectWithTag("Player").transform.position;
			int playerCell = heatMapManager.GetClosestCell(playerPosition);

			ProtoHeatMap.SubCell[] subCells = heatMapManager.GetSubCells(playerCell);

			string txt = string.Empty;

			for (int i = 0; i < subCells.Length; i++)
			{
				Debug.DrawRay(subCells[i].position.ToVector3(), Vector3.up, Color.yellow);
				// Collects every subcell's position and owning cell into one log entry per frame.
				txt += "[" + subCells[i].position + " - " + subCells[i].cell + "]";
			}
			Debug.Log("Subcells: " + txt);
		}
	}

	/// <summary>
	/// Spawns tile objects in a grid formation based on the walkable files given
	/// </summary>
	public void SpawnTiles()
	{
		// Destroys planes from an earlier call so spawning again replaces the grid instead of
		// stacking a second one.
		if (nodesParent != null)
			Destroy(nodesParent.gameObject);

		if (tilesParent != null)
			Destroy(tilesParent.gameObject);

		tiles = new List<GameObject>();

		if (spawnNodes)
		{
			nodesParent = new GameObject("Nodes").transform;
			nodesParent.parent = transform;
		}

		tilesParent = new GameObject("Tiles").transform;
		tilesParent.parent = transform;

		for (int i = 0; i < heatMapGenerator.bakedHeatMap.Length; i++)
		{
			if (spawnNodes)
			{
				Vector3 nodePosition = heatMapGenerator.bakedHeatMap[i].nodePosition.ToVector3();
				GameObject nodeObject = CreatePlane("Node", nodePosition + Vector3.up * 0.02f, 0.125f, nodesParent);
				nodeObject.renderer.material.color = new Color(0, 0, 1f, 1f);
			}

			// Tiles sit on cellCenter while nodes use nodePosition; the offsets of 0.01 and 0.02
			// keep nodes above tiles and both just above the ground.
			Vector3 tilePosition = heatMapGenerator.bakedHeatMap[i].cellCenter.ToVector3();
			GameObject tileObject = CreatePlane("Tile", tilePosition + Vector3.up * 0.01f, 1.25f, tilesParent);
			tiles.Add(tileObject);
		}

		tilesSpawned = true;
	}


	/// <summary>
	/// Updates the grid for visualization with the given heat map and a cell which is supposed to be neutral.
	/// </summary>
	public void UpdateGrid(float[] heatMap, int playerIndex)
	{
	}

	/// <summary>
	/// Creates a Plane gameobject
	/// </summary>
	private GameObject CreatePlane(string name, Vector3 position, float scale, Transform parent)
	{
		GameObject plane = new GameObject(name);

		MeshFilter meshFilter = plane.AddComponent<MeshFilter>() as MeshFilter;
		meshFilter.mesh = planeMesh;

		MeshRenderer renderer = plane.AddComponent<MeshRenderer>() as MeshRenderer;
		renderer.material = mat;

		plane.transform.parent = parent;
		// Turns the plane so its forward axis points straight up before it is positioned and
		// scaled.
		plane.transform.forward = Vector3.up;
		plane.transform.position = position;
		plane.transform.localScale = Vector3.one * scale;
		// Every plane goes on the "HeatMap" layer, so that layer must exist in the project.
		plane.layer = LayerMask.NameToLayer("HeatMap");

		return plane;
	}
}
