/*
 * A depth-of-field mode that the controller finds by reflection and places by its Priority of 10.
 */
using UnityEngine;

public class AimingDepthOfFieldMode : DepthOfFieldMode
{
    private AgentWeaponController _weaponController;

    protected override void OnInit()
    {
    }

    public override void OnUpdate()
    {
    }

    public override bool RunningConditionsSatisfied()
    {
        return false;
    }

    public override int Priority { get { return 10; } }
}
