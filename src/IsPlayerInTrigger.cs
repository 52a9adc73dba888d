using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks whether the local player's own avatar is inside this trigger and, on the server, which
/// interactable objects have entered it.
/// </summary>
public class IsPlayerInTrigger : MonoBehaviour
{
    public bool isKatyaInside;
    public List<GameObject> IObjectsInside; 

    #region MonoBehaviour callbacks
    void Start()
    {
        // Created in Start, so trigger callbacks before Start would find the list null.
        IObjectsInside = new List<GameObject>();
    }
    #endregion

    #region Public methods
    public virtual void OnTriggerEnter(Collider col)
    {
        // In the current implementation, the player avatar is copied on to the server, so the trigger returns a true even for the AVATAR of a client. 
        // All the clients need to do is to ignore inputs that are NOT FROM THEIR AVATARS.

        if (col.tag == "Player" && GameInfo.gameRole == GameRole.Agent)
        {
            // Matches only the avatar owned by this client, so copies of other players' avatars do
            // not set the flag.
            if (GameInfoHelper.GetMyAvatar() == col.transform.gameObject && GameInfoHelper.GetMyAvatar().GetPhotonView().isMine)
            {
                isKatyaInside = true;
            }
        }
        else if (GameInfo.isServer)
        {
            InteractableObject hasIObject = col.GetComponent<InteractableObject>();
            if (hasIObject)
            {
                // Objects are stored by their IORoot; nothing is removed on exit, and an object
                // entering twice is added twice.
                IObjectsInside.Add(hasIObject.IORoot.gameObject);
            }
        }

    }

    /// <summary>
    /// Only the player flag is cleared on exit; IObjectsInside is left unchanged.
    /// </summary>
    public virtual void OnTriggerExit(Collider col)
    {
        if (col.tag == "Player" && GameInfo.gameRole == GameRole.Agent)
        {
            if (GameInfoHelper.GetMyAvatar() == col.transform.gameObject && GameInfoHelper.GetMyAvatar().GetPhotonView().isMine)
            {
                isKatyaInside = false;
            }
        }
    }
    #endregion
}
