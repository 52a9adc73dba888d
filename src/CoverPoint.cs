using UnityEngine;

[ExecuteInEditMode]
public class CoverPoint : MonoBehaviour
{
	public bool highCover;
	public bool isCorner;
	public CoverPoint switchConnection;
	public GameObject reservedBy;

	private Capsule capsule = null;
	public LeftRight leftRight {get;private set;}

	/// <summary>
	/// -1 means not yet cached; the lookup needs an object tagged "AIManager".
	/// </summary>
	private int _cell = -1;
	public int cell
	{
		// Gets the cell that the cover belongs to. 
		// Cell is cached so it can only be determined on first call.
		// Getter causes cell initialization to happen lazily.
		get{
			if(_cell == -1) // Cell has not been cached yet.
			{
				GameObject aiManager = GameObject.FindGameObjectWithTag("AIManager");
				_cell = aiManager.GetComponent<HeatMapManager>().GetClosestCell(transform.position);
			}
			return _cell;
		}
	}

	public void Awake()
	{
		// Side comes from the object name: only "LeftCoverPoint" is Left, every other name is
		// Right.
		leftRight = gameObject.name == "LeftCoverPoint" ? LeftRight.Left : LeftRight.Right;
		// The occupancy capsule is fixed at the Awake position and does not follow later moves.
		capsule = new Capsule(transform.position, 0.4f, 1.8f);
	}

	public CoverLocation CovertToCoverLocation()
	{
		// The cover direction passed on is the reverse of the point's forward.
		return new CoverLocation(transform.position, -transform.forward, highCover, leftRight, true);
	}

	public bool IsOccupied()
	{
		return capsule.Check(LayerMask.GetMask("AI"));
	}

	public Vector3 PopOutPosition()
	{
		// Pop-out is 0.85 units sideways toward the open edge: left of a Left point, right of a
		// Right point.
		return (leftRight == LeftRight.Left) ? transform.position - transform.right * 0.85f : 
											   transform.position + transform.right * 0.85f;
	}
}
