/*
 * Passes this message's GameObject to PlayerMessageManager for destruction.
 */
using UnityEngine;

public class KillMessage : MonoBehaviour
{
    public void DestroyMessage()
    {
        PlayerMessageManager.instance.DestroyMessage( gameObject );
    }
}
