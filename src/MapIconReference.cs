using UnityEngine;

/// <summary>
/// Used for assigning Icon and markers to icons on the minimap.
/// </summary>
public class MapIconReference : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
