/*
 * Holds a level's named colour correction settings, each with a low, mid and high input value per
 * channel, limited to 0–255 in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ColorCorrectionController:MonoBehaviour
{
    public List<ColorCorrectionSettings> colorSettings;
}

[Serializable]
public class ColorCorrectionSettings
{
    public string id = "Unnamed Set";

    [Range(0, 255)]
    public int redLow;
    [Range(0, 255)]
    public float redMid = 1;
    [Range(0, 255)]
    public int redHigh = 255;

    [Range(0, 255)]
    public int greenLow;
	[Range (0,255)]
    public float greenMid = 1;
	[Range (0,255)]
    public int greenHigh = 255;

    [Range(0, 255)]
    public int blueLow;
	[Range (0,255)]
    public float blueMid = 1;
	[Range (0,255)]
    public int blueHigh = 255;
	
	public ColorCorrectionSettings(string id, int redLow, float redMid, int redHigh, int greenLow, float greenMid, int greenHigh, int blueLow, float blueMid, int blueHigh){}
}
