/*
 * A keypad map icon whose alternate marker shows when every DoorSecurity linked to the keypad is
 * unlocked. The keypad and its filtered door list are looked up once and cached for both the state
 * check and the colour check. Update replaces the base loop and swaps sprites only when their
 * state differs. DisableMarker turns the icon off for good, because nothing in this class clears
 * isMarkerDisabled.
 */
using UnityEngine;

/*******************************************************************

	Sets the color of the security door based on the 
	Unlocked state.  Then uses set alternate.

********************************************************************/
using System.Collections.Generic;
using System.Linq;

public class SetSecurityDoorIcon : SetMapIcon 
{

	private SecurityKeyPad keypad;
	private int unlockedStateCount;
	private int openStateCount;

	private List<InteractableObject> ioList;
	private DoorSecurity doorSec;

	private bool isMarkerDisabled;
	
	protected override bool IsAlternateState()
	{
    	if (keypad == null)
    	{
    		keypad = (SecurityKeyPad)interactableObject;
    	}
    	unlockedStateCount = 0;

		if (ioList == null) {
			// The door list is filtered and cached on first use, so event objects added to the
			// keypad later are not seen.
			ioList = keypad.GetEventObjects().Where(c => c is DoorSecurity).ToList();
		}
    	if (ioList != null) {
    		for (int i = 0; i < ioList.Count; i++) {
    			doorSec = (DoorSecurity) ioList[i];
    			if (doorSec.currentDoorSecurityState == DoorSecurityState.Unlocked) 
    			{
    				unlockedStateCount++;
    			}
    		}
    	}

		// A keypad with no linked doors never shows the alternate marker.
		if (ioList != null && ioList.Count == 0) {
			return false;
		}

        // Every door must be unlocked. For example, with three doors and two unlocked, the count
        // is 2, not 3, so this returns false.
        if (ioList != null && (unlockedStateCount == ioList.Count && ioList.Count > 0)) {
			return true;
		}
		return false;
	}

	protected override void SetMarkerColor()
	{
		if (keypad == null) 
		{
			keypad = (SecurityKeyPad)interactableObject;
		}

		// Counts opened doors so the tint can depend on all of them being open.
		openStateCount = 0;

		if (ioList == null) 
		{
			ioList = keypad.GetEventObjects().Where(ds => ds is DoorSecurity).ToList();
		}

		for (int i = 0; i < ioList.Count; i++) 
		{
			doorSec = (DoorSecurity) ioList[i];
			
			if (doorSec.CurrentDoorState == DoorState.Opened)
			{
				openStateCount++;
			} 
		}

		if (ioList.Count == 0) {
			return;
		}

		try
		{
			// The colour is left unchanged only when the last door examined is unlocked and every
			// door is open; otherwise it is reset to white.
			if (doorSec.currentDoorSecurityState == DoorSecurityState.Unlocked && (openStateCount == ioList.Count && ioList.Count > 0)) {
	
			}
			else
			{
				currentMarker.GetComponent<UISprite>().color = Color.white;
			}
		} catch (System.Exception e) {
			Debug.LogError(e);
		}
		

	}

	public override void ClickEvent ()
	{
		base.ClickEvent ();
	}

    protected override void Update()
    {
        if (MissionFlowManager.gameHasStarted && GameInfo.gameRole == GameRole.MC && isMarkerDisabled == false)
        {
            // The marker is updated only when node is set after GetRelatedNetworkIcon.
            GetRelatedNetworkIcon();
            if (node != null)
            {
                if (IsAlternateState())
                {
                    // Each enabled flag and currentMarker is written only when it differs from the
                    // target value.
                    if (alternateMarkerSprite.enabled == false)
                    {
                        alternateMarkerSprite.enabled = true;
                    }

                    if (normalMarkerSprite.enabled == true)
                    {
                        normalMarkerSprite.enabled = false;
                    }

                    if (currentMarker != alternateMarker)
                    {
                        currentMarker = alternateMarker;
                    }
                }
                else
                {
                    if (alternateMarkerSprite.enabled == true)
                    {
                        alternateMarkerSprite.enabled = false;
                    }

                    if (normalMarkerSprite.enabled == false)
                    {
                        normalMarkerSprite.enabled = true;
                    }

                    if (currentMarker != normalMarker)
                    {
                        currentMarker = normalMarker;
                    }
                }
                UpdateMarker();
            }
        }

        if (isMarkerDisabled == false)
        {
            // Runs every frame, even before the mission starts, until DisableMarker is called.
            DisableInactiveScripts(true);
        }
    }

    public void DisableMarker()
    {
        // Turns off the panel, both sprites and their colliders, which also stops clicks on the
        // icon.
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.enabled = false;
        }
        isMarkerDisabled = true;
        if (alternateMarkerSprite)
        {
            alternateMarkerSprite.enabled = false;
            alternateMarkerSprite.collider.enabled = false;
        }
        if (normalMarkerSprite)
        {
            normalMarkerSprite.enabled = false;
            normalMarkerSprite.collider.enabled = false;
        }
    }
}
