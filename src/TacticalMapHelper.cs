using UnityEngine;

public class TacticalMapHelper : MonoBehaviour
{

    /// <summary>
    /// Get a LayerMask used for hit-testing on the minimap.
    /// </summary>
    /// <returns></returns>
    public static LayerMask InteractionLayers()
    {
        // Mask with only the "MinimapActive" layer bit set; a layer at index 8 gives 256.
        return 1 << LayerMask.NameToLayer("MinimapActive"); ;
    }

    /// <summary>
    /// Get a LayerMask used for hit-testing on the minimap GUI layer.
    /// </summary>
    /// <returns></returns>
    public static LayerMask GUILayer()
    {
        return 1 << LayerMask.NameToLayer("GUI_Layer");
    }

    /// <summary>
    /// Tries to get the root of the map, which allows enabling and disabling the map itsel.
    /// </summary>
    /// <returns></returns>
    public static GameObject MapRoot()
    {
        // Only logs; the return below still throws when the instance is missing.
        if (TacticalMapMaximizeInfo.instance == null)
        {
            Debug.LogError("TacticalMapMaximizeInfo is null");
        }
        return TacticalMapMaximizeInfo.instance.gameObject;
    }
    /// <summary>
    /// Raycast relative to the camera instance of the minimap with its raycast layer. Returns true if a collider is hit.
    /// </summary>
    /// <param name="hit"></param>
    /// <returns></returns>
    public static bool RaycastOnMinimap(out RaycastHit hit)
    {
        // Looks the camera up by tag on every call; throws when none is tagged.
        GameObject minimapCamera = GameObject.FindGameObjectWithTag("MinimapCamera");
        Ray ray = minimapCamera.GetComponent<Camera>().MousePosRelativeToCam();
        // Rays stop at 5000 units and only hit the interaction layer.
        return Physics.Raycast(ray, out hit, 5000f, InteractionLayers());
    }

}
