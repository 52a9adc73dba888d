/*
 * A depth-of-field mode used during a takedown, unless the view is Alnevan's third-person view. It
 * focuses at the distance from the controller's transform to the player's chest.
 */
using UnityEngine;

public class TakedownDepthOfFieldMode : DepthOfFieldMode
{
    private TakedownController _takedownController;
    private Joints _joints;

    protected override void OnInit()
    {
        _takedownController = GameInfoHelper.GetPlayerGameObject().GetComponent<TakedownController>();
        _joints = GameInfoHelper.GetPlayerGameObject().GetComponent<Joints>();
        // Eases at speed 5 instead of the base default, and keeps a focal size of 0.
        InterpolationSpeed = 5f;
        FocalSize = 0f;
    }

    public override void OnUpdate()
    {
        FocalLength = Vector3.Distance(DepthOfFieldController.transform.position, _joints.chest.position);
    }

    public override bool RunningConditionsSatisfied()
    {
        // This applies only outside Alnevan's third-person view while a takedown is running.
        return GameInfo.MCGameView != MCView.Alnevan3rdPerson && _takedownController.inTakedown;
    }

    /// <summary>
    /// The lowest priority, so it is checked before the aiming mode.
    /// </summary>
    public override int Priority { get { return 0; } }
}
