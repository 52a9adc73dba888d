/*
 * Deactivates its own GameObject at Start when this device is the client.
 */
using UnityEngine;

public class DisableOnClient : MonoBehaviour
{
    void Start()
    {
        if (GameInfo.isClient)
        {
            this.gameObject.SetActive(false);
        }
    }
}
