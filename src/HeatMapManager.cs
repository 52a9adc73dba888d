using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps baked grid maps on the server and in single player; clients in a multiplayer game only
/// register the instance and never load or update them.
/// </summary>
public class HeatMapManager : MonoBehaviour
{
	public bool isBakedHeatMapLoaded
	{
		get
		{
			return generator.isBakedHeatMapLoaded;
		}
	}

	public float[] investigationHeatMap { get; private set; }

	/// <summary>
	/// Set in Awake even on multiplayer clients, where generator and the maps stay null.
	/// </summary>
	public static HeatMapManager instance;
	private HeatMapGenerator generator;
	private HeatMapVisualizer visualizer;
	private AICoordinator aiCoordinator;

	/// <summary>
	/// At 2 updates per second a pass starts every 0.5 s, so a full pass must finish within that
	/// time.
	/// </summary>
	private const float frequency = 2f;  // updates per second
	/// <summary>
	/// Cells per FixedUpdate step; a map of 3000 cells takes 20 steps to finish one pass.
	/// </summary>
	private const int cellsPerFrame = 150;  // update in many frames for better performance

	/// <summary>
	/// Next cell to process in the current pass; back to 0 only once every cell has been done.
	/// </summary>
	private int mapIndex;
	private int stopIndex;
	private bool updatingHeatMaps;
	private PersonalHeatMapController[] personalHeatMapControllers;

	/// <summary>
	/// Inner radius of the next heat ring; grows by 10 per call and goes back to 0 once it passes
	/// 20.
	/// </summary>
	private float innerRange;

	private List<AISensors> investigatingAISensors;

	void Awake()
	{
		instance = this;

		if (GameInfo.isClient && GameInfo.IsMulti())
			return;

		generator = GetComponent<HeatMapGenerator>();
		visualizer = GetComponent<HeatMapVisualizer>();
		aiCoordinator = GetComponent<AICoordinator>();

		// The baked map must be loaded before its length is read on the next line.
		generator.Load();

		investigationHeatMap = new float[generator.bakedHeatMap.Length];

		// Starts at once, but UpdateHeatMaps returns early until the game has started and the
		// baked map has cells.
		InvokeRepeating("UpdateHeatMaps", 0f, 1f / frequency);
	}

	void FixedUpdate()
	{
		if (GameInfo.IsMulti() && GameInfo.isClient)
			return;

		if (!MissionFlowManager.gameHasStarted)
			return;

		if (updatingHeatMaps)
			UpdateHeatMapCells();
	}

	// Run with update frequency. Init the update of the heatmaps
	void UpdateHeatMaps()
	{
		if (!MissionFlowManager.gameHasStarted || generator.bakedHeatMap.Length <= 0)
			return;

		InitHeatMapUdate();

		if (!Debug.isDebugBuild)
			return;

		UpdateVisualization();
	}

	/// <summary>
	/// Read the setup for this update interval. Prepare an update of the heat maps.
	/// </summary>
	void InitHeatMapUdate()
	{
		// A nonzero index means the last pass had not reached the end when this one began; that
		// pass keeps going from the same index.
		if (mapIndex > 0)
			Debug.LogWarning("Heat map update was not complete. ");

		// Find AI investigating heat
		List<GameObject> investigatingAI = aiCoordinator.activeAI.FindAll(x => x.GetComponent<AIKnowledge>().HasOrder(typeof(HeatMapInvestigationOrder)));

		// Rebuilt for each pass, so guards that gain or lose the investigation order later only
		// count from the next pass.
		investigatingAISensors = new List<AISensors>(investigatingAI.Count);

		for (int i = 0; i < investigatingAI.Count; i++)
			investigatingAISensors.Add(investigatingAI[i].GetComponent<AISensors>());

		// Find AIs with optional heat maps
		var controllers = new List<PersonalHeatMapController>();

		for (int i = 0; i < aiCoordinator.activeAI.Count; i++)
		{
			var controller = aiCoordinator.activeAI[i].GetComponent<PersonalHeatMapController>();

			if (controller == null)
				continue;

			controllers.Add(controller);
			// Each personal map is prepared before any of its cells are updated in this pass.
			controller.InitPersonalHeatMapUpdate();
		}

		personalHeatMapControllers = controllers.ToArray();
		updatingHeatMaps = true;
	}

	/// <summary>
	/// Update all heat map cells, trigger update of cells spread over multiple frames.
	/// </summary>
	void UpdateHeatMapCells()
	{
		// Capped at the map length so the last batch stays in bounds.
		stopIndex = Mathf.Min(mapIndex + cellsPerFrame, generator.bakedHeatMap.Length);

		while (mapIndex < stopIndex)
		{
			UpdateInvestigationCell(mapIndex);
			UpdatePersonalCell(mapIndex);

			mapIndex++;
		}

		// Only after the last cell does the flag clear, which stops further calls from FixedUpdate
		// until the next pass.
		if (mapIndex >= generator.bakedHeatMap.Length)
		{
			updatingHeatMaps = false;
			mapIndex = 0;
		}
	}

	/// <summary>
	/// Update heat map of cell.
	/// </summary>
	void UpdateInvestigationCell(int cellIndex)
	{
		// Reduce heat if AI has seen it.
		for (int j = 0; j < investigatingAISensors.Count; j++)
		{
			AISensors sensors = investigatingAISensors[j];

			// Cells with no heat are skipped, so cooling stops once a cell reaches zero.
			if (investigationHeatMap[cellIndex] <= 0)
				continue;

			Vector3 cellPosition = generator.bakedHeatMap[cellIndex].nodePosition.ToVector3();

			// A guard cools a cell if it is within 2.5 units of it or its baked vision covers the
			// cell; each guard can take off 0.25 per pass.
			if (MiscUtils.WithinDistance(sensors.transform.position, cellPosition, 2.5f) || sensors.CheckBakedVision(cellIndex))
				investigationHeatMap[cellIndex] -= 0.25f;

			// The clamped result is thrown away here, so the stored value is left unchanged.
			Mathf.Clamp01(investigationHeatMap[cellIndex]);
		}
	}

	/// <summary>
	/// Update personal heat maps.
	/// </summary>
	void UpdatePersonalCell(int cellIndex)
	{
		for (int j = 0; j < personalHeatMapControllers.Length; j++)
			personalHeatMapControllers[j].UpdatePersonalCell(cellIndex);
	}

	void UpdateVisualization()
	{
		// Needs an object tagged "Player" in the scene; the lookup runs on every debug refresh.
		Vector3 playerPosition = GameObject.FindGameObjectWithTag("Player").transform.position;

		int playerCell = GetClosestCell(playerPosition);

		switch (visualizer.heatMap)
		{
			case HeatMapType.Distance:
				float[] distanceMap = GetDistanceMap(playerCell);
				visualizer.UpdateGrid(distanceMap, playerCell);
				break;

			case HeatMapType.Visibility:
				float[] visibityMap = GetVisibityMap(playerCell);
				visualizer.UpdateGrid(visibityMap, playerCell);

				break;

			case HeatMapType.Investigation:
				visualizer.UpdateGrid(investigationHeatMap, playerCell);
				break;

			case HeatMapType.Combat:
				// Stays all zeros when no AI is selected.
				float[] combatHeatMap = new float[generator.bakedHeatMap.Length];

				if (aiCoordinator.selecectedAI != null)
					combatHeatMap = aiCoordinator.selecectedAI.GetComponent<PersonalHeatMapController>().combatHeatMap;

				visualizer.UpdateGrid(combatHeatMap, playerCell);
				break;

			case HeatMapType.Cover:
				float[] coverMap = new float[generator.bakedHeatMap.Length];

				if (aiCoordinator.selecectedAI != null)
					coverMap = aiCoordinator.selecectedAI.GetComponent<PersonalHeatMapController>().coverMap;

				visualizer.UpdateGrid(coverMap, playerCell);
				break;

			case HeatMapType.VisibilityArea:
				float[] visibityAreaMap = GetVisibityAreaMap(playerCell);
				visualizer.UpdateGrid(visibityAreaMap, playerCell);

				break;
		}
	}

	/// <summary>
	/// Add circular investigation heat to investigation map.
	/// </summary>
	public void AddInvestigationHeat(Vector3 position, float range)
	{
		// Heat is decided by baked byte distance from the closest cell, not straight-line
		// distance.
		int cellIndex = GetClosestCell(position);
		byte[] distanceMap = generator.bakedHeatMap[cellIndex].distance;

		for (int i = 0; i < investigationHeatMap.Length; i++)
		{
			// Strict comparison: with range 5, cells at distance 5 are left as they are.
			if (distanceMap[i] < range)
				investigationHeatMap[i] = 1;
		}
	}

	/// <summary>
	/// Adds heat to the whole investigation heat map.
	/// </summary>
	public void AddHeatToWholeInvestigationMap()
	{
		for (int i = 0; i < investigationHeatMap.Length; i++)
			investigationHeatMap[i] = 1;
	}

	/// <summary>
	/// Add circular investigation heat to investigation map.
	/// </summary>
	public void AddInvestigationHeatRing(Vector3 position, float innerRange, float outerRange)
	{
		int cellIndex = GetClosestCell(position);
		byte[] distanceMap = generator.bakedHeatMap[cellIndex].distance;

		for (int j = 0; j < investigationHeatMap.Length; j++)
		{
			// Both ends are exclusive: a ring from 0 to 10 covers distances 1 to 9, and the centre
			// cell at 0 is left out.
			if (distanceMap[j] > innerRange && distanceMap[j] < outerRange)
				investigationHeatMap[j] = 1;
		}
	}

	/// <summary>
	/// Resets investigation heat map.
	/// </summary>
	public void ResetInvestigationHeatMap()
	{
		for (int i = 0; i < investigationHeatMap.Length; i++)
			investigationHeatMap[i] = 0;
	}

	/// <summary>
	/// Adds more heat to the investigation heat map if deemed empty
	/// </summary>
	public void AddNewInvestogationHeatToClearedMap()
	{
		Vector3 centerPosition = aiCoordinator.currentInvestigationPosition;

		// Each call heats the next 10-unit band: 0 to 10, then 10 to 20, then 20 to 30, after
		// which the ring starts again at 0.
		float newOuterRange = innerRange + 10f;
		AddInvestigationHeatRing(centerPosition, innerRange, newOuterRange);

		innerRange = newOuterRange;

		if (innerRange > 20f)
			ResetRings();
	}

	public void ResetRings()
	{
		innerRange = 0f;
	}

	/// <summary>
	/// Returns the indecies of the cells with the highest combined heat.
	/// </summary>
	public int[] GetHottestInvestigationCells()
	{
		// Starts at 0, so an all-zero map gives an empty array.
		float highestHeat = 0f;
		List<int> cellsWithHighestHeat = new List<int>();

		for (int i = 0; i < investigationHeatMap.Length; i++)
		{
			if (investigationHeatMap[i] > highestHeat)
			{
				highestHeat = investigationHeatMap[i];

				// A new highest value drops cells collected for a lower one.
				cellsWithHighestHeat.Clear();
			}

			// Values within 0.001 of the highest count as equal, so several cells can tie.
			if (investigationHeatMap[i] > 0f && Mathf.Abs(investigationHeatMap[i] - highestHeat) < 0.001f)
			{
				cellsWithHighestHeat.Add(i);
			}
		}

		return cellsWithHighestHeat.ToArray();
	}

	/// <summary>
	/// Returned the baked cell distance from one cell to another. 
	/// </summary>
	public float BakedDistance(int cell1, int cell2)
	{
		return generator.bakedHeatMap[cell1].distance[cell2];
	}

	/// <summary>
	/// Returns the baked cell distance from one cell to another. 
	/// </summary>
	public float BakedDistance(Vector3 p1, Vector3 p2)
	{
		int cell1 = GetClosestCell(p1);
		int cell2 = GetClosestCell(p2);

		return BakedDistance(cell1, cell2);
	}

	/// <summary>
	/// Returns true if cell 2 is within range of cell 1.
	/// </summary>
	public bool WithinBakedRange(Vector3 p1, Vector3 p2, float range)
	{
		int cell1 = GetClosestCell(p1);
		int cell2 = GetClosestCell(p2);

		return WithinBakedRange(cell1, cell2, range);
	}

	/// <summary>
	/// Returns true if cell 2 is within range of cell 1.
	/// </summary>
	public bool WithinBakedRange(int cell1, int cell2, float range)
	{
		byte[] distanceMap = generator.bakedHeatMap[cell1].distance;

		// Baked distances are bytes from 0 to 255, so a range above 255 accepts every cell.
		return distanceMap[cell2] < range;
	}

	/// <summary>
	/// Returns true if there is a line of sight between the cells of the two positions.
	/// </summary>
	public bool CheckBakedVisibility(Vector3 p1, Vector3 p2)
	{
		int cell1 = GetClosestCell(p1);
		int cell2 = GetClosestCell(p2);

		return CheckBakedVisibility(cell1, cell2);
	}

	/// <summary>
	/// Returns true if there is a line of sight between cell 1 and cell 2.
	/// </summary>
	public bool CheckBakedVisibility(int cell1, int cell2)
	{
		byte[] visiblityMap = generator.bakedHeatMap[cell1].visibility;

		return visiblityMap[cell2] > 0;
	}

	/// <summary>
	/// Returns a map of how in cover the targeted cell is with 1 being the highest and 0 the lowest. 
	/// </summary>
	public float[] GetVisibityMap(int tileIndex)
	{
		byte[] visibilityMap = generator.bakedHeatMap[tileIndex].visibility;
		float[] data = new float[generator.bakedHeatMap.Length];

		for (int i = 0; i < visibilityMap.Length; i++)
		{
			// Byte values are divided by 100, so 50 becomes 0.5; values above 100 are not clamped
			// here.
			data[i] = visibilityMap[i] / 100f;
		}

		return data;
	}

	/// <summary>
	/// Returns a map of how in far away the cells are with 1 being the closest and 0 the furthest away. 
	/// </summary>
	public float[] GetDistanceMap(int tileIndex)
	{
		byte[] distanceMap = generator.bakedHeatMap[tileIndex].distance;
		float[] data = new float[generator.bakedHeatMap.Length];

		for (int i = 0; i < distanceMap.Length; i++)
			data[i] = 1 - Mathf.Clamp((float)distanceMap[i], 0, 100) / 100f;

		return data;
	}

	/// <summary>
	/// Returns how many cells can see the target cell. First the target cell sees 100%
	/// </summary>
	public float[] GetVisibityAreaMap(int tileIndex)
	{
		byte[] visibilityMap = generator.bakedHeatMap[tileIndex].visibilityArea;
		float[] data = new float[generator.bakedHeatMap.Length];

		for (int i = 0; i < visibilityMap.Length; i++)
		{
			data[i] = visibilityMap[i] / 100f;
		}

		return data;
	}

	/// <summary>
	/// Returns the index of the cell which is closest to the given position.
	/// </summary>
	public int GetClosestCell(Vector3 position)
	{
		// The kd-tree finds the nearest node; its subcells then pick the actual cell, which can
		// differ from that node.
		int nodeindex = generator.kdTree.FindNearest(position);

		ProtoHeatMap.SubCell[] subcells = generator.bakedHeatMap[nodeindex].subCells;
		// Fails if the node has no subcells.
		ProtoHeatMap.SubCell closestSubcell = subcells[0];

		float closestDistance = float.MaxValue;

		for (int i = 0; i < subcells.Length; i++)
		{
			var subcell = subcells[i];
			float distance = Vector3.SqrMagnitude(position - subcell.position.ToVector3());

			// On equal distances the later subcell wins.
			if (distance > closestDistance)
				continue;

			closestDistance = distance;
			closestSubcell = subcell;
		}

		return closestSubcell.cell;
	}

	/// <summary>
	/// Returns the indecies of the cells with the given distance to the input position.
	/// </summary>
	public int[] GetCellsWithinDistance(Vector3 position, float distance)
	{
		// Uses straight-line distance between node positions, not baked distance, and checks every
		// cell.
		List<int> cells = new List<int>();

		for (int i = 0; i < generator.bakedHeatMap.Length; i++)
		{
			Vector3 cellPosition = generator.bakedHeatMap[i].nodePosition.ToVector3();

			if (MiscUtils.WithinDistance(cellPosition, position, distance))
				cells.Add(i);
		}

		return cells.ToArray();
	}

	/// <summary>
	/// Returns the position of a cell.
	/// </summary>
	public Vector3 GetCellPosition(int cellIndex)
	{
		return generator.bakedHeatMap[cellIndex].nodePosition.ToVector3();
	}

	/// <summary>
	/// Returns the subcells of a cell
	/// </summary>
	public ProtoHeatMap.SubCell[] GetSubCells(int index)
	{
		return generator.bakedHeatMap[index].subCells;
	}
}
