/*
 * Base for every object players interact with in a mission, giving subclasses a shared lifecycle
 * (FirstStart, InitAfterLoading, Action, prompts), highlight feedback, event links and saved
 * state. Objects find one another by their own tag string, matched against eventTag among
 * GameObjects that carry the Unity tag InteractableObject. The deactivated and destroyed flags are
 * sent through Photon RPCs when they change, after a load, and to late joiners by the master
 * client. SaveData writes a key/value entry that subclasses extend by appending to the last ioInfo
 * item, and LoadData reads it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EnumOptimization.Generics;
using UnityEngine;

public abstract class InteractableObject : Photon.MonoBehaviour
{
    /// <summary>
    /// Key names in the save string; each is written through Enum.ToString, so renaming a member
    /// changes the saved keys.
    /// </summary>
    public enum SavedIOData
    {
        guid,
        tag,
        pos,
        rot,
        typeName,
        destroyed,
        deactivated
    }

    public const string DYNAMIC_GUID = "Dynamic";
    /// <summary>
    /// Matches the default value of Action's aiViewID parameter.
    /// </summary>
    public const int INVALID_ID_ACTION = -1000;

    [Tooltip("Root gameobject reference  in case the interactable object script is not in the root")]
    public GameObject IORoot;

    private GameObject[] _allMarkers;

    public abstract void FirstStart();
    public abstract void InitAfterLoading();
    public abstract void TriggerActionFromMC();
    public abstract void TriggerAction(bool isholding = false);
    public abstract void Action(int aiViewID = -1000);
    public abstract void SendPromptMessage();
    public abstract void RemovePromptMessage();
 
    public InteractableObjectType type;


    [SerializeField]
    [HideInInspector]
    [Obsolete("Used in the old GUID system, only kept here for potential backward compatibility if such reason arises")]
    private string guid;

    /// <summary>
    /// This field hides Component.tag. Event lookup compares this string, while
    /// FindGameObjectsWithTag uses the Unity tag.
    /// </summary>
    public string tag = string.Empty;
    public string eventTag = string.Empty;
    public bool hasBeenDestroyed = false;
    /// <summary>
    /// Written only through DeactivateIObject, so the trigger collider and prompt stay in step with
    /// it.
    /// </summary>
    protected bool _isDeactivated;

    // plaer property
    public bool isPlayerInRange = false;
    public bool isSelected = false;
    public bool hasToHoldButton;

    public List<GameObject> highlightFeedback;
    public GameObject[] spyTagHighlightableObjects;

    //For gadgets
    public InteractableObject overrideFuntionality;

    protected bool _isHighlighted;

    public GameObject missionCtrlElements_GO;

    public GameObject playerGameObjet;

    /// <summary>
    /// Built on first read from the hierarchy under missionCtrlElements_GO, or as an empty array
    /// when that is unset; later changes to the hierarchy are not picked up.
    /// </summary>
    public GameObject[] AllMarkers
    {
        get
        {
            if (_allMarkers == null)
            {
                if (missionCtrlElements_GO)
                {
                    _allMarkers = MiscUtils.GetAllInHierarchy(missionCtrlElements_GO);
                }
                else
                {
                    _allMarkers = new GameObject[0];
                }
            }
            return _allMarkers;
        }
    }

    /// <summary>
    /// Setting always applies the change locally and, on the server with a photonView, also
    /// forwards it to the other clients. RPC_SyncIsDeactivated sets this property too, so a
    /// receiving peer forwards it again only if it is itself a server.
    /// </summary>
    public virtual bool IsDeactivated
    {
        get
        {
            return _isDeactivated;
        }
        set
        {
            DeactivateIObject(value);
            if (GameInfo.isServer && photonView != null)
            {
                photonView.RPC("RPC_SyncIsDeactivated", PhotonTargets.Others, value);
            }
        }
    }

    /// <summary>
    /// The trigger is the first InteractableObjectTrigger under this object, inactive ones
    /// included, or else the first under the parent; its collider follows the flag. Deactivating
    /// removes the prompt, but reactivating does not send it again.
    /// </summary>
    private void DeactivateIObject(bool value)
    {
        _isDeactivated = value;
        var trigger = transform.GetComponentsInChildren<InteractableObjectTrigger>(true).FirstOrDefault();
        if (trigger == null && transform.parent != null)
        {
            trigger = transform.parent.GetComponentsInChildren<InteractableObjectTrigger>(true).FirstOrDefault();
        }
        if (trigger != null)
        {
            trigger.collider.enabled = !_isDeactivated;
        }
        if (_isDeactivated)
        {
            RemovePromptMessage();
        }
    }
    /// <summary>
    /// Pairs a highlight object with its original colour so that DeHighlightInteractableObject can
    /// restore it.
    /// </summary>
    public struct HighlightableInfo
    {
        public GameObject go;
        public Color color;
        public HighlightableInfo(GameObject go, Color color)
        {
            this.go = go;
            this.color = color;
        }
    }

    public bool IsHighlighted
    {
        get { return _isHighlighted; }
    }

    public bool IsHighlightable
    {
        get { return highlightFeedback != null && highlightFeedback.Count > 0; }
    }

    public List<HighlightableInfo> ListHighlightableInfo;

    protected ControlMapIconScale controlMapIconScale;


    /// <summary>
    /// Records each highlight object's colour once, here. Objects whose material has no _Color are
    /// left out and so are skipped by DeHighlightInteractableObject. highlightFeedback must be
    /// non-null at this point.
    /// </summary>
    protected virtual void Awake()
    {

        ListHighlightableInfo = new List<HighlightableInfo>();
        for (int i = 0; i < highlightFeedback.Count; i++)
        {
            if (highlightFeedback[i].renderer.material.HasProperty("_Color"))
            {
                ListHighlightableInfo.Add(new HighlightableInfo(highlightFeedback[i], highlightFeedback[i].renderer.material.color));
            }
        }
        // Requires the first SetMapIcon under the control elements, inactive ones included, to
        // have a normalMarker that carries ControlMapIconScale.
        if (missionCtrlElements_GO != null)
        {
            SetMapIcon icon = missionCtrlElements_GO.GetComponentsInChildren<SetMapIcon>(true).FirstOrDefault();
            controlMapIconScale = icon.normalMarker.GetComponent<ControlMapIconScale>();
        }
    }

    /// <summary>
    /// Called after iobject Action anywhere triggers the eventtag for the onobject
    /// </summary>
    public virtual void TriggerEvent()
    {
        // Returns quietly when eventTag is empty. The base GetEventObjects never returns null, so
        // the null check matters only for overrides. Every matching object is triggered, and an
        // empty result logs an error naming this object's own tag.
        if (eventTag == string.Empty)
        {
            return;
        }
        List<InteractableObject> eventObjects = GetEventObjects();
        if (eventObjects == null)
        {
            return;
        }
        if (eventObjects.Count == 0)
        {
            Debug.LogError("No iobjects found for " + tag);
        }
        if (eventObjects.Count > 0)
        {
            for (int i = 0; i < eventObjects.Count; i++)
            {
                InteractableObject eventObject = eventObjects[i];
                eventObject.TriggerAction();
            }
        }
    }

    /// <summary>
    /// Only two transitions call PromptManager, and only when there is highlight feedback:
    /// selecting an object that is not highlighted, and deselecting one that is.
    /// </summary>
    public virtual void MarkSelected(bool selected)
    {
        isSelected = selected;
        if (isSelected && !IsHighlighted && IsHighlightable)
        {
            PromptManager.instance.EnableHighlight(this.gameObject);
        }
        else if (!isSelected && IsHighlighted && IsHighlightable)
        {
            PromptManager.instance.RemoveHighlight(this.gameObject);
        }
    }
    public virtual void AfterDeactivationAction(){}
    /// <summary>
    /// Returns the first script whose tag equals eventTag, checking every InteractableObject on
    /// each GameObject with the Unity tag InteractableObject; returns null when none matches.
    /// </summary>
    public virtual InteractableObject GetEventObject()
    {
        if (eventTag == string.Empty)
        {
            Debug.LogError("eventTag is empty");
            return null;
        }
        GameObject[] taggedIObjects = GameObject.FindGameObjectsWithTag("InteractableObject");

        for (int i = 0; i < taggedIObjects.Length; i++)
        {
            if (taggedIObjects[i].GetComponent<InteractableObject>() == null)
            {
                Debug.LogError("ERROR: Interactable object with name " + taggedIObjects[i].gameObject.name + " does not contain interactable object script attached");
            }
            else
            {
                InteractableObject[] objectsInGO = taggedIObjects[i].GetComponents<InteractableObject>();
                for (int k = 0; k < objectsInGO.Length; k++)
                {
                    if (objectsInGO[k].tag == eventTag)
                    {
                        return objectsInGO[k];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike GetEventObject, this checks only the first InteractableObject on each GameObject, so
    /// a second script on the same GameObject is never matched.
    /// </summary>
    public virtual List<InteractableObject> GetEventObjects()
    {
        var eventobjects = new List<InteractableObject>();
        if (string.IsNullOrEmpty(eventTag))
        {
            return eventobjects;
        }
        var taggedIObjects = GameObject.FindGameObjectsWithTag("InteractableObject");

        for (var i = 0; i < taggedIObjects.Length; i++)
        {
            if (taggedIObjects[i].GetComponent<InteractableObject>() == null)
            {
                continue;
            }
            if (taggedIObjects[i].GetComponent<InteractableObject>().tag == eventTag)
            {
                eventobjects.Add(taggedIObjects[i].GetComponent<InteractableObject>());
            }
        }
        return eventobjects;
    }

    /// <summary>
    /// Deactivated objects are never highlighted. The tween pulses the colour towards (2,2,5) and
    /// back, 0.4 seconds per leg, in a ping-pong loop; an object that is already highlighted gets
    /// no new tween.
    /// </summary>
    public virtual void HighlightInteractableObject()
    {
        if (IsDeactivated)
        {
            return;
        }
        if (!_isHighlighted)
        {
            if (highlightFeedback != null && highlightFeedback.Count > 0)
            {
                Hashtable ht = iTween.Hash("time", 0.4f, "color", new Color(2f, 2f, 5f), "loopType", "pingPong", "easeType", "easeInOutQuad", "includeChildren", true);
                for (int j = 0; j < highlightFeedback.Count; j++)
                {
                    iTween.ColorTo(highlightFeedback[j], ht);
                }
            }
        }

        _isHighlighted = true;
    }

    /// <summary>
    /// When a tween is running on the object itself, every tween under it is destroyed and the
    /// saved colour is set on each material that has _Color. Otherwise the colour fades back over
    /// 0.3 seconds.
    /// </summary>
    public virtual void DeHighlightInteractableObject(bool dehighlighRemotely = false)
    {
        for (int i = 0; i < ListHighlightableInfo.Count; i++)
        {
            var go = ListHighlightableInfo[i].go;
            var col = ListHighlightableInfo[i].color;
            if (go != null)
            {
                if (go.GetComponent<iTween>() != null)
                {
                    iTween[] itween = go.GetComponentsInChildren<iTween>();
                    for (int j = 0; j < itween.Length; j++)
                    {
                        Destroy(itween[j]);
                    }
                    go.renderer.material.color = col;
                    for (int t = 0; t < go.renderer.materials.Length; t++)
                    {
                        if (go.renderer.materials[t].HasProperty("_Color"))
                            go.renderer.materials[t].color = col;
                    }
                }
                else
                {
                    Hashtable ht = iTween.Hash("time", 0.3f, "color", ListHighlightableInfo[i].color, "loopType", "none", "easeType", "easeInOutQuad", "includeChildren", true);
                    iTween.ColorTo(go, ht);
                }
            }
        }

        _isHighlighted = false;

    }

    /// <summary>
    /// Only the master client sends this catch-up, and only for flags that are set; it goes to all
    /// other players, not just the new one.
    /// </summary>
    protected virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        if (photonView != null)
        {
            if (hasBeenDestroyed)
            {
                photonView.RPC("RPC_SyncHasBeenDestroyed", PhotonTargets.Others, hasBeenDestroyed);
            }
            if (_isDeactivated)
            {
                photonView.RPC("RPC_SyncIsDeactivated", PhotonTargets.Others, _isDeactivated);
            }
        }
    }

    public virtual void OnDrawGizmos()
    {
    }

    public virtual void EnableTrigger()
    {
        var iot = GetComponentInChildren<InteractableObjectTrigger>();
        if (iot)
        {
            iot.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Adds a new ioInfo entry; subclasses append their own keys to this same entry, so this must
    /// run before theirs.
    /// </summary>
    public virtual void SaveData(ref MissionSaveData data)
    {
        StringBuilder ser = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref ser, Enum<SavedIOData>.ToString(SavedIOData.guid), SaveManager.GetGuid(this));
        SaveSerialization.Append(ref ser, Enum<SavedIOData>.ToString(SavedIOData.typeName), type);
        SaveSerialization.Append(ref ser, Enum<SavedIOData>.ToString(SavedIOData.tag), tag);
        SaveSerialization.AppendVec3(ref ser, Enum<SavedIOData>.ToString(SavedIOData.pos), transform.position);
        SaveSerialization.AppendQuaternion(ref ser, Enum<SavedIOData>.ToString(SavedIOData.rot), transform.rotation);
        SaveSerialization.Append(ref ser, Enum<SavedIOData>.ToString(SavedIOData.destroyed), hasBeenDestroyed);
        SaveSerialization.Append(ref ser, Enum<SavedIOData>.ToString(SavedIOData.deactivated), _isDeactivated);

        data.ioInfo.Add(ser.ToString());
    }

    /// <summary>
    /// Both flags must be present in the entry. Setting IsDeactivated also updates the trigger and,
    /// on a server, forwards an RPC, which the explicit sends below then broadcast again.
    /// </summary>
    public virtual void LoadData(SaveDictionary infoIO)
    {
        hasBeenDestroyed = bool.Parse(infoIO[Enum<SavedIOData>.ToString(SavedIOData.destroyed)]);
        IsDeactivated = bool.Parse(infoIO[Enum<SavedIOData>.ToString(SavedIOData.deactivated)]);

        if (photonView != null)
        {
            photonView.RPC("RPC_SyncHasBeenDestroyed", PhotonTargets.Others, hasBeenDestroyed);
            if (_isDeactivated)
            {
                photonView.RPC("RPC_SyncIsDeactivated", PhotonTargets.Others, _isDeactivated);
            }
        }
    }
    /// <summary>
    /// Only stores the flag; it does not hide or disable anything.
    /// </summary>
    [RPC]
    protected void RPC_SyncHasBeenDestroyed(bool hasBeenDestroyed)
    {
        this.hasBeenDestroyed = hasBeenDestroyed;
    }

    /// <summary>
    /// Goes through the property so that the trigger collider and the prompt follow the flag on the
    /// receiving side.
    /// </summary>
    [RPC]
    protected void RPC_SyncIsDeactivated(bool isDeactivated)
    {
        IsDeactivated = isDeactivated;
    }




}
