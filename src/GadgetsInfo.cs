/*
 * Lazily loads gadget stats from the semicolon-separated "GadgetStats" CSV into a dictionary keyed
 * by GadgetType. Awake publishes the component through the static instance field. The stats are
 * read from columns 0 (type), 1 (name), 3 (charges), 4 (duration), 5 (radius) and 6 (noise).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public struct GadgetInfo {
  public string displayName;
  public int charges;
  public int durationMin;
  public int durationMax;
  public int radius;
  public int noise;

  public GadgetInfo(string displayName, int charges,
                    int durationMin, int durationMax, int radius, int noise) {
    this.displayName = displayName;
    this.charges = charges;
    this.durationMin = durationMin;
    this.durationMax = durationMax;
    this.radius = radius;
    this.noise = noise;
  }
}

public class GadgetsInfo : MonoBehaviour {
  public static GadgetsInfo instance;

  private Dictionary<GadgetType, GadgetInfo> gadgetStatsDictionary;

  protected void Awake() {
    GadgetsInfo.instance = this;
  }

  public GadgetInfo GetGadgetStats(GadgetType gadgetType) {
    // The dictionary is built on the first lookup rather than in Awake.
    if (gadgetStatsDictionary == null) {
      GenerateStatsDictionaries();
    }
    // A type with no CSV row throws KeyNotFoundException.
    return gadgetStatsDictionary[gadgetType];
  }

  private void GenerateStatsDictionaries() {
    gadgetStatsDictionary = new Dictionary<GadgetType, GadgetInfo>();

    var statsList = new CsvReader().ParsedFile("GadgetStats", true);

    for (int i = 0; i < statsList.Count; i++) {
      var lineSplit = statsList[i].Split(';');
      // An empty first column stops parsing, so rows after it are ignored.
      if (lineSplit[0] == string.Empty) {
        break;
      }
      // The parse ignores case, and a name that matches no GadgetType throws.
      GadgetType gadgetType = (GadgetType)Enum.Parse(typeof(GadgetType), lineSplit[0], true);
      int durationMin = 0;
      int durationMax = 0;
      // "3-8" gives min 3 and max 8, "5" gives 5 and 5, and "N/A" leaves both at 0.
      if (lineSplit[4] != "N/A") {
        string[] durations = lineSplit[4].Split('-');
        durationMin = Int32.Parse(durations[0]);
        if (durations.Length > 1) {
          durationMax = Int32.Parse(durations[1]);
        } else {
          durationMax = durationMin;
        }
      }
      // An "N/A" entry defaults to 1 charge, radius 0 and noise 0.
      GadgetInfo stats = new GadgetInfo(
                            displayName: lineSplit[1],
                            charges: lineSplit[3] == "N/A" ? 1 : Int32.Parse(lineSplit[3]),
                            durationMin: durationMin,
                            durationMax: durationMax,
                            radius: lineSplit[5] == "N/A" ? 0 : Int32.Parse(lineSplit[5]),
                            noise: lineSplit[6] == "N/A" ? 0 : Int32.Parse(lineSplit[6])
                          );
      // A second row for the same type throws on Add.
      gadgetStatsDictionary.Add(gadgetType, stats);
    }
  }
}
