/*
 * Finds a named bone under this object in Awake; point returns that bone's current world position.
 */
using UnityEngine;

public class VisionPoint : MonoBehaviour
{
    private Transform visionJoint;

    public Vector3 point
    {
        get
        {
            return visionJoint.position;
        }
    }

    private void Awake()
    {
        visionJoint = MiscUtils.SearchHierarchyForBone(transform,"skin_jt_m_spine03");
    }
}
