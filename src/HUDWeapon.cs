/*
 * Prototype ammo and magazine HUD driven by OnGUI test buttons. Fire drains the current magazine
 * icon's slider and the ammo count, Reload discards the last icon and refills ammo, and pickups
 * append a new icon. Icons are instantiated under rightAnchor, kept in magazinePool and counted by
 * magazinePoolCursor, which Update copies into currentMagazines each frame. Awake finds the weapon
 * sprites and labels by child name and the player by tag before creating the starting icons.
 * Weapon label and icon names come from the player's AgentWeaponController when it is found,
 * otherwise from fixed strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDWeapon : MonoBehaviour
{
    public int currentMagazines = 2;
    public int maxMagazines = 3;        // Not including currently reloaded one
    public int currentAmmo;
    public int maxAmmo = 10;
    public int magazineSize = 3;
    /// <summary>
    /// Number of magazine icons created and not yet removed; it also picks the x slot of the next
    /// icon.
    /// </summary>
    public int magazinePoolCursor;

    public MagazineIcon magazinePrefab;
    public UIAnchor rightAnchor;

    private List<MagazineIcon> magazinePool = new List<MagazineIcon>();
    private UISprite image;
    private UISprite secondaryWeaponImg;
    private UILabel weaponLabel;
    private UILabel secondaryWeaponLabel;
    private GameObject player;
    private AgentWeaponController weaponController;

    void Awake()
    {
        // Each child name must exist under rightAnchor, or the GetComponent call fails.
        image = rightAnchor.transform.FindChild( "SpriteGun" ).GetComponent<UISprite>();
        secondaryWeaponImg = rightAnchor.transform.FindChild( "SpriteSecondaryWeapon" ).GetComponent<UISprite>();
        weaponLabel = rightAnchor.transform.FindChild( "WeaponLabel" ).GetComponent<UILabel>();
        secondaryWeaponLabel = rightAnchor.transform.FindChild( "SecondaryWeaponLabel" ).GetComponent<UILabel>();
        player = GameObject.FindGameObjectWithTag( "Player" );
        if ( player != null )
        {
            weaponController = player.GetComponent<AgentWeaponController>();
        }
        else
        {
            Debug.LogError( "We did find player in the gmae" );
        }

        // Ammo is filled before the icons are made; InitMagazines then creates currentMagazines
        // icons, two with the default value.
        InitWeaponStats();
        InitMagazines();
    }

    void Update()
    {
        DrawMagazines();
    }


    private void DrawMagazines()
    {
        // Keeps currentMagazines in step with the cursor; the AddMagazine branch runs only if the
        // pool holds fewer icons than the cursor.
        currentMagazines = magazinePoolCursor;

        if ( magazinePool.Count < currentMagazines )
        {
            AddMagazine();
        }
        
    }


    private void DrawAmmo()
    {
        if ( magazinePool.Count > 0 )
        {
            MagazineIcon currentMagazine = GetCurrentMagazine();
            // Each shot lowers the current icon's slider by 0.1, so ten shots take a slider from 1
            // to 0, matching the default maxAmmo of 10.
            currentMagazine.GetComponent<UISlider>().value -= 0.1f;
        }
        currentAmmo--;
        
    }

    private void Fire()
    {
        if ( currentAmmo > 0 )
        {
            DrawAmmo();
        }
        else
        {
            Debug.Log("You need to reload to fire");
        }

        Debug.Log( "No of ammo: " + currentAmmo );
    }

    private void OnGUI()
    {
        if ( GUILayout.Button( "Pickup magazine" ) )
        {
            PickupMagazines();
        }

        if ( GUILayout.Button( "Fire" ) )
        {
            Fire();
        }

        if ( GUILayout.Button( "Reload" ) )
        {
            Reload();
        }

        if ( GUILayout.Button( "Change Weapon" ) )
        {
            SetWeaponIcon();
        }

        if ( GUILayout.Button( "Change Weapon Label" ) )
        {
            SetWeaponLabel();
        }

        
        if ( GUILayout.Button( "Change Secondary Weapon Icon" ) )
        {
            SetSecondaryWeaponIcon();
        }

        if ( GUILayout.Button( "Change Secondary Weapon Label" ) )
        {
            SetSecondaryWeaponLabel();
        }
    }

    private void Reload()
    {
        // Reloading consumes the last icon in the pool and refills ammo to maxAmmo, discarding any
        // rounds left.
        if ( currentMagazines > 0 )
        {
            RemoveMagazine();
            currentAmmo = maxAmmo;
        }
        else
        {
            Debug.Log("You don't have any more magazines..");
        }

    }

    private void PickupMagazines()
    {
        // Pickups stop at maxMagazines; with the default 3 and two starting icons, one pickup is
        // accepted.
        if ( currentMagazines < maxMagazines )
        {
            AddMagazine();
            if ( magazinePool.Count > 1 )
            {
                ReverseMagazineOrder();
            }
        }
    }

    private void InitMagazines()
    {
        for ( int i = 0; i < currentMagazines; i++ )
        {
            AddMagazine(); 
        }
    }
    
    private void InitWeaponStats()
    {
        currentAmmo = maxAmmo;
    }

    /// <summary>
    /// GetCurrentMagazine treats the last icon as the one in use, so after a pickup the previous
    /// last icon's fill moves onto the new icon and the previous one is shown full. Example:
    /// current icon at 0.4, pickup appended, then the older icon shows 1 and the new last icon 0.4.
    /// </summary>
    private void ReverseMagazineOrder()
    {
        MagazineIcon firstMagazine = magazinePool[magazinePool.Count - 2];
        float oldValue = firstMagazine.GetComponent<UISlider>().value;
        firstMagazine.GetComponent<UISlider>().value = 1;

        MagazineIcon lastMagazine = magazinePool[magazinePool.Count - 1];
        lastMagazine.GetComponent<UISlider>().value = oldValue;
    }

    private void AddMagazine()
    {
        MagazineIcon newMagazine = Instantiate( magazinePrefab ) as MagazineIcon;
        newMagazine.transform.parent = rightAnchor.gameObject.transform;
        // Icons are laid out right to left 30 units apart: cursor 0 at x = 50, 1 at x = 20, 2 at x
        // = -10.
        newMagazine.transform.localPosition = new Vector3( 50 - ( magazinePoolCursor * 30 ), -35, newMagazine.transform.localPosition.z );
        newMagazine.transform.localScale = new Vector3( 1, 1, 1 );
        magazinePool.Add( newMagazine );
        magazinePoolCursor++;
    }

    private void RemoveMagazine()
    {
        // currentMagazines takes the count before removal; the next DrawMagazines call replaces it
        // with the decremented cursor.
        currentMagazines = magazinePool.Count;
        MagazineIcon outMagazine = magazinePool[magazinePool.Count - 1];
        magazinePool.Remove( outMagazine );
        Destroy( outMagazine.gameObject );
        magazinePoolCursor--;
    }

    private MagazineIcon GetCurrentMagazine()
    {
        return magazinePool[magazinePool.Count - 1];
    }

    private string GetWeaponLabel()
    {
        if ( weaponController != null )
        {
            return weaponController.currentWeapon.WeaponName;
        }
        else
        {
            return "Error at finding weapon controller";
        }
    }
    
    private void SetWeaponLabel()
    {
        weaponLabel.text = GetWeaponLabel();
    }

    private string GetSecondaryWeaponLabel()
    {
        return "Sec Wpn_1";
    }

    private void SetSecondaryWeaponLabel()
    {
        secondaryWeaponLabel.text = GetSecondaryWeaponLabel();
    }

    /// <summary>
    /// The weapon name is used as the sprite name, with the Arrow sprite when no controller was
    /// found.
    /// </summary>
    private string GetWeaponIcon()
    {
        if ( weaponController != null )
        {
            return weaponController.currentWeapon.WeaponName;
        }
        else
        {
            return "Arrow";
        }
    }

    private void SetWeaponIcon()
    {
        image.spriteName = GetWeaponIcon();
    }

    private string GetSecondaryWeaponIcon()
    {
        return "gun";
    }

    private void SetSecondaryWeaponIcon()
    {
        secondaryWeaponImg.spriteName = GetSecondaryWeaponIcon();
    }

}
