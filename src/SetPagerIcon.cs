/*
 * A pager map icon that starts on its normal marker, triggers the pager's MC action when clicked,
 * and pins its rotation every frame.
 */
using UnityEngine;

public class SetPagerIcon : SetMapIcon
{
    protected override void Start()
    {
        base.Start();

        currentMarker = normalMarker;
    }


    public override void ClickEvent()
    {
        base.ClickEvent();
    }

    public override void ClickMapIcon()
    {
        base.ClickMapIcon();

        // Called after the base click handling, so the base runs first.
        interactableObject.TriggerActionFromMC();

    }

    void Update()
    {
        transform.rotation = Quaternion.Euler(0f, 45f, 0f);
        // Both rotations are reapplied every frame, which overrides any rotation set elsewhere.
        selection.transform.rotation = Quaternion.Euler(90f, -45f, 45f);
        
        DisableInactiveScripts(false);
    }
}
