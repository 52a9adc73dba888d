/*
 * Sets every active UIToggle under the assigned object to unchecked, logging through
 * Debug.LogError as it goes.
 */
using UnityEngine;

public class UncheckLocalAssets : MonoBehaviour {
    public GameObject go;

    void UncheckAll()
    {
        Debug.LogError("M;Eelta");
        UIToggle[] t = go.GetComponentsInChildren<UIToggle>();
        for (int i = 0; i < t.Length; i++)
        {
            t[i].value = false;
            Debug.LogError("Ngui change to ui toggle");
            Debug.LogError("M;Eelta");
        }

    }
}
