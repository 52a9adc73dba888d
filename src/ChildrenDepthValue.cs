/*
 * Update checks an initialization flag but does no work in either case.
 */
using UnityEngine;

public class ChildrenDepthValue : MonoBehaviour
{
    private bool hasIniitiatedDepth;

    void Update()
    {
        if ( !hasIniitiatedDepth )
        {
        }
    }
}
