/*
 * Blends the camera's colour levels between two named settings as a player crosses a trigger
 * volume. Start reads the collider's extent on the chosen axis and finds both settings by id in
 * the level's ColorCorrectionController. While the local role's player stays inside, its position
 * on that axis becomes a progress value that interpolates every levels value.
 */
using UnityEngine;

public class ColorCorrectionTrigger : MonoBehaviour
{
	public enum Axis
	{
		X,
		Y,
		Z
	};
	
	/// <summary>
	/// The negative settings apply at the collider's minimum on this axis and the positive settings
	/// at its maximum.
	/// </summary>
	public Axis transitionAxis;
	public string axisNegativeSettings;
	public string axisPositiveSettings;
	
	private float min;
	private float max;
	private float progress;
	
	private CC_Levels ccLevels01;
	
	private ColorCorrectionSettings negSettings;
	private ColorCorrectionSettings posSettings;
	
	private void Start()
	{
		InfoLevel infoLevel = GameObject.FindGameObjectWithTag("InfoLevel").GetComponent<InfoLevel>();
		ColorCorrectionController ccc = infoLevel.GetComponent<ColorCorrectionController>();
		if(ccc == null)
		{
			ProdLog.Log("Error: ColorCorrectionTrigger could not find ColorCorrectionController on InfoLevel GameObject");
			enabled = false;
			return;
		}
		
		switch(transitionAxis)
		{
		case Axis.X :
			// Bounds are in world space and are read only once here, so moving or resizing the
			// trigger later leaves the range unchanged.
			min = collider.bounds.min.x;
			max = collider.bounds.max.x;
			break;
		case Axis.Y :
			min = collider.bounds.min.y;
			max = collider.bounds.max.y;
			break;
		case Axis.Z :
			min = collider.bounds.min.z;
			max = collider.bounds.max.z;
			break;
		}

		for(int i=0; i < ccc.colorSettings.Count; i++)
		{
			// Because of the else-if, an entry whose id equals both names fills only the negative
			// slot. When ids repeat, the later entry wins.
			if( ccc.colorSettings[i].id == axisNegativeSettings )
			{
				negSettings = ccc.colorSettings[i];
			}
			else if( ccc.colorSettings[i].id == axisPositiveSettings )
			{
				posSettings = ccc.colorSettings[i];
			}
		}
		
		if(negSettings == null || posSettings == null)
		{
			ProdLog.Log("Error: ColorCorrectionTrigger could not find specified color correction settings in ColorCorrectionController");
			return;
		}


	}
	
	private void OnTriggerStay(Collider col)
	{
		// Only the player of the local role drives the effect: the Player-tagged object for Agent
		// and the PlayerAlnevan-tagged object for MC. Each uses its own camera, which is found on
		// first contact and then cached.
		if(col.CompareTag("Player") && GameInfo.gameRole == GameRole.Agent)
		{
			if(ccLevels01 == null)
			{
				ccLevels01 = GameObject.FindGameObjectWithTag("AgentCamera").GetComponent<CC_Levels>();
			}
			
			UpdateCCLevels(col);
		}
		else if (col.CompareTag("PlayerAlnevan") && GameInfo.gameRole == GameRole.MC)
		{
			if(ccLevels01 == null)
			{
				ccLevels01 = GameObject.FindGameObjectWithTag("AlnevanCamera").GetComponent<CC_Levels>();
			}
			
			UpdateCCLevels(col);
		}
	}
	
	// Separated so that we can eliminate the check between the two characters each frame
	private void UpdateCCLevels(Collider col)
	{
		float loc = 0;
		
		switch(transitionAxis)
		{
		case Axis.X :
			loc = col.transform.position.x;
			break;
		case Axis.Y :
			loc = col.transform.position.y;
			break;
		case Axis.Z :
			loc = col.transform.position.z;
			break;				
		}
		
		// For example, min 10, max 20 and a position of 15 give a progress of 0.5, the midpoint of
		// each pair of values.
		progress = (loc - min) / (max - min);
		
		// Only transition values if we are inside trigger
		if(progress > 0 || progress < 1)
		{
			ccLevels01.inputMinR = Mathf.Lerp(negSettings.redLow, posSettings.redLow, progress);
			ccLevels01.inputGammaR = Mathf.Lerp(negSettings.redMid, posSettings.redMid, progress);
			ccLevels01.inputMaxR = Mathf.Lerp(negSettings.redHigh, posSettings.redHigh, progress);
			
			ccLevels01.inputMinG = Mathf.Lerp(negSettings.greenLow, posSettings.greenLow, progress);
			ccLevels01.inputGammaG = Mathf.Lerp(negSettings.greenMid, posSettings.greenMid, progress);
			ccLevels01.inputMaxG = Mathf.Lerp(negSettings.greenHigh, posSettings.greenHigh, progress);
			
			ccLevels01.inputMinB = Mathf.Lerp(negSettings.blueLow, posSettings.blueLow, progress);
			ccLevels01.inputGammaB = Mathf.Lerp(negSettings.blueMid, posSettings.blueMid, progress);
			ccLevels01.inputMaxB = Mathf.Lerp(negSettings.blueHigh, posSettings.blueHigh, progress);
		}
	}
}
