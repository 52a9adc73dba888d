/*
 * Connector node icon: it is placed at its layout position, its four IO anchors are snapped to its
 * centre, and then it is hidden.
 */
using UnityEngine;

public class NetworkViewIconInfoConnector : NetworkViewIconInfo
{
	
	protected override void Awake ()
	{
		base.Awake ();
	}

	public override void UpdateNodeIcon ()
	{
		this.gameObject.name = "Connector";
		// The layout y is negated, so position (4,2) becomes local (4,-2,0).
		this.transform.localPosition = new Vector3 (position.x, -position.y, 0);
		output.transform.localPosition = Vector3.zero;
		input.transform.localPosition = Vector3.zero;
		leftIO.transform.localPosition = Vector3.zero;
		rightIO.transform.localPosition = Vector3.zero;

		this.gameObject.SetActive (false);
	}

}
