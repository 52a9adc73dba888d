/*
 * Runs the inherited Awake setup, then destroys this component straight away.
 */
using UnityEngine;

public class InstantiateCheckboxPrefab : InstantiateUIPrefab
{
    protected override void Awake()
    {
        base.Awake();
        Destroy(this);
    }
}
