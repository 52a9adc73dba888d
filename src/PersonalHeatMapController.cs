/*
 * Scores every baked heat-map cell for one AI to choose a combat position, and picks investigation
 * destinations. Init sizes the combat and cover maps from the baked heat map.
 * InitPersonalHeatMapUpdate snapshots the target cell's visibility map, the distance map from the
 * AI's cell, the valid cover cells and other AIs' reserved cells. UpdatePersonalCell then scores
 * one cell at a time, and ForceUpdate runs the full pass. GetCombatPosition returns the best
 * cell's center, and the combat map is saved as a comma-separated list.
 */
using EnumOptimization.Generics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class PersonalHeatMapController : MonoBehaviour
{
	public const float coverRange = 1.768f;

	[HideInInspector]
	public float[] combatHeatMap;

	[HideInInspector]
	public float[] coverMap;

	private HeatMapGenerator heatMapGenerator;

	private HeatMapManager heatMapManager;

	private AICoordinator aiCoordinator;

	private AIKnowledge aiKnowledge;

	private AILocomotionController locomotionController;

	private CoverManager coverManager;

	private HashSet<int> coverCells;

	private HashSet<int> reservedCells;

	/// <summary>
	/// These fields are snapshots taken by InitPersonalHeatMapUpdate. Per-cell updates read them
	/// until the next init.
	/// </summary>
	private int targetOccupiedCell;

	private float[] visibilityAreaMap;

	private float[] distanceToSelfMap;

	private bool hadTargetOnInit;

	private void Awake()
	{
		heatMapGenerator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<HeatMapGenerator>();
		heatMapManager = GameObject.FindGameObjectWithTag("AIManager").GetComponent<HeatMapManager>();
		aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
		coverManager = GameObject.FindGameObjectWithTag("CoverManager").GetComponent<CoverManager>();
		aiKnowledge = GetComponent<AIKnowledge>();
		locomotionController = GetComponent<AILocomotionController>();
	}

	/// <summary>
	/// Must run before any cell update or GetCombatPosition, since those index these arrays.
	/// </summary>
	public void Init()
	{
		combatHeatMap = new float[heatMapGenerator.bakedHeatMap.Length];
		coverMap = new float[heatMapGenerator.bakedHeatMap.Length];
	}

	public void InitPersonalHeatMapUpdate()
	{
		reservedCells = GetReservedCells(base.gameObject);
		// Recorded so that per-cell updates are skipped when there was no target, because the maps
		// and cover set were not rebuilt in that case.
		hadTargetOnInit = aiKnowledge.target != null;
		if (aiKnowledge.target == null)
		{
			return;
		}
		targetOccupiedCell = heatMapManager.GetClosestCell(aiKnowledge.target.lastKnownPosition);
		visibilityAreaMap = heatMapManager.GetVisibityAreaMap(targetOccupiedCell);
		distanceToSelfMap = heatMapManager.GetDistanceMap(locomotionController.occupiedCell);
		List<CoverPoint> validAICoverPoints = coverManager.GetValidAICoverPoints(aiKnowledge.target.lastKnownPosition, base.gameObject);
		coverCells = new HashSet<int>();
		for (int i = 0; i < validAICoverPoints.Count; i++)
		{
			coverCells.Add(validAICoverPoints[i].cell);
		}
	}

	/// <summary>
	/// Cover is updated before the combat score because UpdateCombatCell reads coverMap for the
	/// same cell.
	/// </summary>
	public void UpdatePersonalCell(int cellIndex)
	{
		if (hadTargetOnInit)
		{
			UpdateCoverMapCell(cellIndex);
			UpdateCombatCell(cellIndex);
		}
	}

	public void UpdateCoverMapCell(int cellIndex)
	{
		if (coverCells.Contains(cellIndex))
		{
			coverMap[cellIndex] = 1f;
		}
		else
		{
			coverMap[cellIndex] = 0f;
		}
	}

	public void UpdateCombatCell(int cellIndex)
	{
		float visibility = visibilityAreaMap[cellIndex];
		// The score is visibility × distance value² × reserved weight, reduced by 10% without
		// cover. For example, visibility 0.5 and distance value 0.8 on an unreserved, uncovered
		// cell give 0.5 × 0.64 = 0.32, then × 0.9 = 0.288. Cells reserved by others score 0.
		float distanceWeight = Mathf.Pow(distanceToSelfMap[cellIndex], 2f);
		float reservedWeight = ((!reservedCells.Contains(cellIndex)) ? 1f : 0f);
		float cover = coverMap[cellIndex];
		combatHeatMap[cellIndex] = visibility * reservedWeight * distanceWeight;
		if (cover < 0.1f)
		{
			combatHeatMap[cellIndex] *= 0.9f;
		}
	}

	public Vector3 GetCombatPosition()
	{
		// Starting from zero means only strictly positive scores win, and ties keep the lowest
		// index. If nothing is positive, Vector3.zero is returned in place of a position.
		float bestScore = 0f;
		int bestCell = -1;
		for (int i = 0; i < combatHeatMap.Length; i++)
		{
			if (combatHeatMap[i] > bestScore)
			{
				bestScore = combatHeatMap[i];
				bestCell = i;
			}
		}
		if (bestCell == -1)
		{
			return Vector3.zero;
		}
		Vector3 position = heatMapGenerator.bakedHeatMap[bestCell].cellCenter.ToVector3();
		return position;
	}

	private float[] GetTargetDistanceHeatMap(int targetIndex)
	{
		float[] distanceHeatMap = new float[heatMapGenerator.bakedHeatMap.Length];
		ProtoHeatMap.BakedCell targetCell = heatMapGenerator.bakedHeatMap[targetIndex];
		for (int i = 0; i < heatMapGenerator.bakedHeatMap.Length; i++)
		{
			// The value peaks at 1 for cells 12 units from the target and falls linearly, clamping
			// to 0 at 30 units off that. For example, distance 27 gives 1 - 15/30 = 0.5, and
			// distance 0 gives 0.6.
			distanceHeatMap[i] = 1f - Mathf.Clamp01(Mathf.Abs(12f - targetCell.distance[i]) / 30f);
		}
		return distanceHeatMap;
	}

	/// <summary>
	/// Collects the reserved cells of every other active AI, ignoring -1. With onlyNoncombatants
	/// set, AIs in combat are also skipped.
	/// </summary>
	private static HashSet<int> GetReservedCells(GameObject self, bool onlyNoncombatants = false)
	{
		HashSet<int> reservedCells = new HashSet<int>();
		for (int i = 0; i < AICoordinator.instance.activeAI.Count; i++)
		{
			GameObject ai = AICoordinator.instance.activeAI[i];
			if (ai == self)
			{
				continue;
			}
			if (onlyNoncombatants)
			{
				AIKnowledge knowledge = ai.GetComponent<AIKnowledge>();
				if (knowledge.IsInCombat())
				{
					continue;
				}
			}
			int reservedCell = ai.GetComponent<AILocomotionController>().reservedCell;
			if (reservedCell != -1)
			{
				reservedCells.Add(reservedCell);
			}
		}
		return reservedCells;
	}

	public void ForceUpdate()
	{
		InitPersonalHeatMapUpdate();
		for (int index = 0; index < heatMapGenerator.bakedHeatMap.Length; index++)
		{
			UpdatePersonalCell(index);
		}
	}

	public Vector3 GetInvestigationMoveToPosition(Vector3 aiPosition)
	{
		if (aiCoordinator.currentInvestigation == InvestigationType.None)
		{
			Debug.LogError("No investigation going on");
			return base.transform.position;
		}
		int[] hottestInvestigationCells = heatMapManager.GetHottestInvestigationCells();
		List<int> candidateCells = new List<int>();
		HashSet<int> reservedCells = GetReservedCells(base.gameObject, true);
		// A hottest cell becomes a candidate when its nearest noncombatant reservation is missing
		// or outside baked range 10, and the cell is within baked range 254 of this AI's cell.
		for (int i = 0; i < hottestInvestigationCells.Length; i++)
		{
			int closestsReservedCellToOtherCell = GetClosestsReservedCellToOtherCell(hottestInvestigationCells[i], reservedCells);
			bool nearReservedCell = closestsReservedCellToOtherCell != -1 && heatMapManager.WithinBakedRange(hottestInvestigationCells[i], closestsReservedCellToOtherCell, 10f);
			bool withinReach = heatMapManager.WithinBakedRange(hottestInvestigationCells[i], locomotionController.occupiedCell, 254f);
			if (!nearReservedCell && withinReach)
			{
				candidateCells.Add(hottestInvestigationCells[i]);
			}
		}
		// With no candidate, heat is added back: over the whole map for perpetual investigations,
		// otherwise as new heat on the cleared map. Zero is returned in place of a position.
		if (candidateCells.Count == 0)
		{
			if (aiCoordinator.currentInvestigation == InvestigationType.PerpetualInvestigation)
			{
				heatMapManager.AddHeatToWholeInvestigationMap();
			}
			else
			{
				heatMapManager.AddNewInvestogationHeatToClearedMap();
			}
			return Vector3.zero;
		}
		int closestHotCell = -1;
		float closestDistance = float.MaxValue;
		// Each match shrinks the range to that candidate's distance, so the last match is the
		// nearest candidate.
		for (int j = 0; j < candidateCells.Count; j++)
		{
			if (heatMapManager.WithinBakedRange(candidateCells[j], locomotionController.occupiedCell, closestDistance))
			{
				closestDistance = heatMapManager.BakedDistance(candidateCells[j], locomotionController.occupiedCell);
				closestHotCell = candidateCells[j];
			}
		}
		// Any exception from the cell lookup is logged with the chosen index, and Vector3.zero is
		// returned.
		try
		{
			return heatMapGenerator.bakedHeatMap[closestHotCell].nodePosition.ToVector3();
		}
		catch (Exception ex)
		{
			Debug.LogError("closestHotCell: " + closestHotCell);
			Debug.LogException(ex);
			return Vector3.zero;
		}
	}

	/// <summary>
	/// Uses the same shrinking-range search over the reserved cells, and returns -1 for an empty
	/// set.
	/// </summary>
	public static int GetClosestsReservedCellToOtherCell(int cellIndex, HashSet<int> reservedCells)
	{
		float closestDistance = float.MaxValue;
		int result = -1;
		foreach (int reservedCell in reservedCells)
		{
			if (HeatMapManager.instance.WithinBakedRange(cellIndex, reservedCell, closestDistance))
			{
				closestDistance = HeatMapManager.instance.BakedDistance(cellIndex, reservedCell);
				result = reservedCell;
			}
		}
		return result;
	}

	public void SaveData(ref MissionSaveData dataObject)
	{
		StringBuilder stringBuilder = new StringBuilder();
		// Values are written with invariant culture so decimal separators never turn into commas
		// that would clash with the list separator.
		for (int i = 0; i < GetComponent<PersonalHeatMapController>().combatHeatMap.Length; i++)
		{
			float value = GetComponent<PersonalHeatMapController>().combatHeatMap[i];
			if (GetComponent<PersonalHeatMapController>().combatHeatMap.Length - 1 != i)
			{
				stringBuilder.Append(value.ToString(CultureInfo.InvariantCulture)).Append(',');
			}
			else
			{
				stringBuilder.Append(value.ToString(CultureInfo.InvariantCulture));
			}
		}
		StringBuilder newSerializer = new StringBuilder();
		SaveSerialization.Append(ref newSerializer, Enum<SavedAIHeatMapData>.ToString(SavedAIHeatMapData.combatPositionHeatMap), stringBuilder);
		SaveManager.instance.AppendToLastAI(ref dataObject, newSerializer.ToString());
	}

	public void LoadData(params object[] data)
	{
		// The array length comes from the saved list rather than the baked map, and parsing uses
		// the same invariant culture as saving.
		SaveDictionary saveDictionary = SaveSerialization.DecodeSaveData(data[0]);
		string[] values = saveDictionary[Enum<SavedAIHeatMapData>.ToString(SavedAIHeatMapData.combatPositionHeatMap)].Split(',');
		combatHeatMap = new float[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			float value = float.Parse(values[i], CultureInfo.InvariantCulture);
			combatHeatMap[i] = value;
		}
	}

	private enum SavedAIHeatMapData
	{
		combatPositionHeatMap
	}
}
