/*
 * Tags the object "FilterObject". Filter compares a global story integer with value using the
 * chosen condition. If no condition passes, it deactivates the object locally and, through a
 * buffered RPC, for other players, including later joiners.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class FilterObjectByStoryInt : Photon.MonoBehaviour
{
	public enum FilterIntLogic
	{
		EqualTo,
		GreaterThan,
		LessThan,
		EqualOrGreater,
		EqualOrLess
	}

	[Tooltip("The key string of a variable in the GLOBAL dictionary")]
	public string variable;

	public FilterIntLogic condition;

	[Tooltip("The value that the variable should match for the object to appear")]
	public int value;

	/// <summary>
	/// Starts as true; a passing comparison clears it, and nothing in the component sets it back.
	/// </summary>
	private bool fuckOff = true;

	private void Awake()
	{
		base.gameObject.tag = "FilterObject";
	}

	public void Filter()
	{
		int storyValue = GlobalStoryDictionary.instance.GetInt(variable);
		switch (condition)
		{
		case FilterIntLogic.GreaterThan:
			if (storyValue > value)
			{
				fuckOff = false;
			}
			break;
		case FilterIntLogic.LessThan:
			if (storyValue < value)
			{
				fuckOff = false;
			}
			break;
		case FilterIntLogic.EqualOrGreater:
			if (storyValue >= value)
			{
				fuckOff = false;
			}
			break;
		case FilterIntLogic.EqualOrLess:
			if (storyValue <= value)
			{
				fuckOff = false;
			}
			break;
		// EqualTo and any unlisted condition test for equality; for example, a storyValue of 3
		// against a value of 3 passes and the object stays active.
		default:
			if (storyValue == value)
			{
				fuckOff = false;
			}
			break;
		}
		if (fuckOff)
		{
			FuckOff();
			photonView.RPC("FuckOff", PhotonTargets.OthersBuffered);
		}
	}

	[RPC]
	public void FuckOff()
	{
		base.transform.gameObject.SetActive(false);
	}
}
