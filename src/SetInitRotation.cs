using UnityEngine;

public class SetInitRotation : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Resets world rotation once, whatever the rotation inherited from the parent.
        transform.rotation = Quaternion.identity;
    }
}
