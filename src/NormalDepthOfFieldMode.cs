/*
 * Default depth-of-field mode. It is always allowed to run, has priority 128, and on init copies
 * the level's DepthOfFieldScatter values or falls back to fixed ones.
 */
using UnityEngine;

public class NormalDepthOfFieldMode : DepthOfFieldMode
{
	#region Overridden Methods
	protected override void OnInit()
	{
        DepthOfFieldDTO defaultDOFData = null;

        // The scatterer is enabled exactly when the level reports DOF.
        DepthOfFieldScattererEnabled = InfoLevel.instance.hasDof; 

        if (InfoLevel.instance.hasDof)
        {
            //save the default DOF data for reset.
            DepthOfFieldScatter depthOfFieldScatter = InfoLevel.instance.GetComponent<DepthOfFieldScatter>();
            if (depthOfFieldScatter != null)
            {
                defaultDOFData = new DepthOfFieldDTO(depthOfFieldScatter);
            }
        }

        //intialize dof Values
        if (defaultDOFData != null)
        {
            FocalSize = defaultDOFData.FocalSize;
            FocalLength = defaultDOFData.FocalDistance;
            Aperture = defaultDOFData.Aperture;
            FocusTarget = defaultDOFData.FocusOnTransform;
        }
        else
        {
            FocalSize = 2.0f;
            FocalLength = 0.0f;
            Aperture = 11.5f;
            FocusTarget = null;
        }

		//reset interpolationspeed.
		InterpolationSpeed = 5;
	}
	#endregion

	#region Public Methods

	public override bool RunningConditionsSatisfied()
	{
		return true;
	}

	public override int Priority
	{
		get { return 128; }
	}

	#endregion

}
