using UnityEngine;

/// <summary>
/// Holds a reference to the player's body parts
/// </summary>
public class Joints : MonoBehaviour
{
    /// <summary>
    /// Finds the joints and references them
    /// </summary>
    public void ReferenceJoints()
    {
        // Each bone is looked up by its exact name in the rig, so renaming a joint in the model
        // leaves the matching property without a bone.
        head = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_m_spine06");
        neck = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_m_spine05");
        rightHand = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_r_hand01");
        leftHand = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_l_hand01");
        rightShoulder = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_r_shoulder01");
        leftShoulder = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_l_shoulder01");
        holster = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_r_secWpn01");
        chest = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_m_spine04");
        hip = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_m_spine01");
        rightFoot = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_r_foot01");
        leftFoot = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_l_foot01");
        cigarette = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_r_index02");
        solarPlexus = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_m_spine03");
        stomach = MiscUtils.SearchHierarchyForBone(transform, "skin_jt_m_spine02");

        // The torso is found by tag rather than bone name, so the model must carry a child tagged
        // "Torso".
        torsoTag = MiscUtils.SearchHierachyForTag(transform, "Torso");
        // The eye bones keep the rig's namespace prefix in their names, and the lookup must match
        // it exactly.
        eyeLeft = MiscUtils.SearchHierarchyForBone(transform, "cuowubangding3:RigFile_skin_jt_l_eye01");
        eyeRight = MiscUtils.SearchHierarchyForBone(transform, "cuowubangding3:RigFile_skin_jt_r_eye01");    
    }

    /// <summary>
    /// Head transform getter
    /// </summary>
	public Transform head { get; private set; }

    /// <summary>
    /// Neck transform getter
    /// </summary>
    public Transform neck { get; private set; }

    /// <summary>
    /// Right hand transform getter
    /// </summary>
    public Transform rightHand { get; private set; }

    /// <summary>
    /// Left hand transform getter
    /// </summary>
    public Transform leftHand { get; private set; }

    /// <summary>
    /// Right Shoulder transform getter
    /// </summary>
    public Transform rightShoulder { get; private set; }
    
    /// <summary>
    /// Left Shoulder transform getter
    /// </summary>
    public Transform leftShoulder { get; private set; }

    /// <summary>
    /// Chest transform getter
    /// </summary>
    public Transform chest { get; private set; }

    /// <summary>
    /// Hip transform getter
    /// </summary>
    public Transform hip { get; private set; }

    /// <summary>
    /// Right foot transform getter
    /// </summary>
    public Transform rightFoot { get; private set; }

    /// <summary>
    /// Left foot transform getter
    /// </summary>
    public Transform leftFoot { get; private set; }

    /// <summary>
    /// Torso transform getter
    /// </summary>
    public Transform torsoTag { get; private set; }

    /// <summary>
    /// Transform of the holster joint on the right side of the rig.
    /// </summary>
    public Transform holster { get; private set; }

    /// <summary>
    /// Transform of the right index finger joint, exposed under the name cigarette.
    /// </summary>
    public Transform cigarette { get; private set; }

    /// <summary>
    /// Same spine joint that VisionPoint uses as its vision point.
    /// </summary>
    public Transform solarPlexus { get; private set; }

    public Transform stomach { get; private set; }

    public Transform eyeLeft { get; private set; }

    public Transform eyeRight { get; private set; }
}
