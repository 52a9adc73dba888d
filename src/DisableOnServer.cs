using UnityEngine;

/// <summary>
/// Disables objects if the device playing is the master client.
/// </summary>
public class DisableOnServer : MonoBehaviour
{
    void Start()
    {
        // Hidden on the server at start; it stays hidden if the role changes later.
        if (GameInfo.isServer)
        {
            this.gameObject.SetActive(false);
        }
    }
}
