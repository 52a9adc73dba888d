using System.Collections.Generic;
using Character.Animation.EventFilter;
using UnityEngine;

/// <summary>
/// The animation event layers active on one character. An animation event whose argument is
/// tagged with a layer ("LAYER:ARGUMENT") runs only while that layer is active; an untagged one
/// always runs. Activating a layer deactivates the other layers of its category in the
/// EventLayerConfiguration (ARM or UNARM, say), so of blended clips only one plays its events.
/// </summary>
public class AnimationEventLayer : MonoBehaviour
{
    private const char LayerSeparator = ':';

    private readonly HashSet<string> activeLayers = new HashSet<string>();

    /// <summary>
    /// The character's layers, added on first use.
    /// </summary>
    public static AnimationEventLayer Get(GameObject character)
    {
        AnimationEventLayer eventLayer = character.GetComponent<AnimationEventLayer>();
        if (eventLayer == null)
            eventLayer = character.AddComponent<AnimationEventLayer>();
        return eventLayer;
    }

    public static AnimationEventLayer Get(Component component)
    {
        return Get(component.gameObject);
    }

    /// <summary>
    /// The argument without its layer tag: "ARM:KNEE" gives "KNEE", "RUN" stays "RUN".
    /// </summary>
    public static string GetArgument(string argument)
    {
        int separator = argument.IndexOf(LayerSeparator);
        return separator < 0 ? argument : argument.Substring(separator + 1);
    }

    public bool ShouldExcecute(string argument)
    {
        int separator = argument.IndexOf(LayerSeparator);
        return separator < 0 || activeLayers.Contains(argument.Substring(0, separator));
    }

    public void SetActiveLayer(string layer, bool active)
    {
        if (!active)
        {
            activeLayers.Remove(layer);
            return;
        }

        EventLayerConfiguration configuration = EventLayerConfiguration.Instance;
        if (configuration != null)
        {
            foreach (string otherLayer in configuration.GetEnclosingCollectionForLayer(layer))
                activeLayers.Remove(otherLayer);
        }
        activeLayers.Add(layer);
    }
}
