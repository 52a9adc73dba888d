/*
 * Component type for magazine icons instantiated by HUDWeapon; Start and Update are empty.
 */
using UnityEngine;

public class MagazineIcon : MonoBehaviour 
{
    void Start()
    {
    }


    void Update()
    {
    }
}
