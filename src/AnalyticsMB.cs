using System.Collections.Generic;
using UnityEngine;
using Analytics;

/// <summary>
/// Used on startup in order to periodically call ClandestineAnalytics
/// Even though this is enabled in the inspector, for our purposes it mustn't be, since we set events statically.
/// </summary>
public class AnalyticsMB : MonoBehaviour {
    /// <summary>
    /// Static, so Setup and the GameStart event run once per game session, not once per scene.
    /// </summary>
    static bool hasInitialized = false;
    static readonly List<string> scenes = new List<string>();
    void Awake () {
        //Only initialize once
        if (!hasInitialized) {
            ClandestineAnalytics.Setup ();           
            ClandestineAnalytics.SendOneShotEvent (AnalyticsEvent.GameStart, GameInfo.GameVersion.ToString ());
            hasInitialized = true;
        }

        //Adding new levels
        string name = GameInfo.GetLevelName ();
        
        // Each non-lobby scene runs SetEvents on every load, so its events carry its own level's
        // prefix also when the player comes back to it.
        if (name != "Lobby") {
            if (!scenes.Contains (name))
                scenes.Add (name);
            ClandestineAnalytics.SetEvents ();
           
        }

    }
}
