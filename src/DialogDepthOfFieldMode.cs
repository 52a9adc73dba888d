/*
 * Depth-of-field mode used during dialog. OnInit snapshots the level's DepthOfFieldScatter
 * settings once. RevertToDefaultValues, SetToCustomCamera and SetToCloseUpCamera each write the
 * inherited focal, aperture and blur properties and then call ReportValues on the controller.
 */
using UnityEngine;

public class DialogDepthOfFieldMode : DepthOfFieldMode
{
	#region Overridden Methods
    private DepthOfFieldDTO _defaultDOFData;
    
    /// <summary>
    /// InterpolationSpeed is set to the largest float, where the normal mode uses 5. The snapshot
    /// stays null when the level has no DOF or no DepthOfFieldScatter component.
    /// </summary>
    protected override void OnInit()
	{
		//reset interpolationspeed.
		InterpolationSpeed = float.MaxValue;
		
        if (InfoLevel.instance.hasDof)
        {
            //save the default DOF data for reset.
            DepthOfFieldScatter depthOfFieldScatter = InfoLevel.instance.GetComponent<DepthOfFieldScatter>();
            if (depthOfFieldScatter != null)
            {
                _defaultDOFData = new DepthOfFieldDTO(depthOfFieldScatter);
            }
        }

        //intialize Values.
        this.RevertToDefaultValues();
	}
	#endregion

	#region Public Methods

    // returns the camera to the default values that are at InfoLevel.
    public void RevertToDefaultValues()
    {
        if (InfoLevel.instance.hasDof)
        {
            if (_defaultDOFData != null)
            {
                this.DepthOfFieldScattererEnabled = true;
                this.FocalSize = _defaultDOFData.FocalSize;
                this.FocalLength = _defaultDOFData.FocalDistance;
                this.Aperture = _defaultDOFData.Aperture;
                this.MaxBlurSize = _defaultDOFData.MaxBlurDistance;
            }
            else
            {
                this.DepthOfFieldScattererEnabled = false;
            }
        }
        else
        {
            this.DepthOfFieldScattererEnabled = false;
        }

        this.DepthOfFieldController.ReportValues();
    }

    // sets the camera position to the values .
    public void SetToCustomCamera(DepthOfFieldDTO dofData)
    {
        DepthOfFieldScattererEnabled = true;
        FocalSize = dofData.FocalSize;
        FocalLength = dofData.FocalDistance;
        Aperture = dofData.Aperture;
        FocusTarget = dofData.FocusOnTransform;
        MaxBlurSize = dofData.MaxBlurDistance;
        this.DepthOfFieldController.ReportValues();
    }

    // makes the camera a close up for certain character.
    public void SetToCloseUpCamera(Transform focusTarget)
    {
        DepthOfFieldScattererEnabled = true;
        FocalLength = 0.0f;
        FocusTarget = focusTarget;
        FocalSize = 0.0f;
        Aperture = 25.0f;
        MaxBlurSize = 2.0f;
        this.DepthOfFieldController.ReportValues();
    }


    /// <summary>
    /// Runs only while the conversation state is Dialog; its priority is 50.
    /// </summary>
    public override bool RunningConditionsSatisfied()
    {
        return ConversationHandler.instance.ConversationState == ConversationStates.Dialog;
    }

    public override int Priority
    {
        get { return 50; }
    }

	#endregion

}
