using UnityEngine;

using CameraFramingType = CameraFraming.FramingType;

[System.Serializable]
public class DialogCameraInstance
{
    // this is the cameraFraming that is set at start but can be changed durin the course of the dialog
    public CameraFramingType framingType;
    /// <summary>
    /// These ranges only limit inspector sliders; the constructor and SaveCamera accept any value.
    /// </summary>
    [Range(0, 100)]
    public float distance;
    [Range(0, 100)]
    public float angle;
    [Range(2, 60)]
    public float fov;

    public DialogCameraInstance(CameraFramingType type, float dist, float angle, float fieldOfView)
    {
        this.framingType = type;
        this.distance = dist;
        this.angle = angle;
        this.fov = fieldOfView;
    }


    public void SetAgle(float camAngle)
    {
        this.angle = camAngle;
    }

    /// <summary>
    /// Note the argument order here is angle before distance, unlike the constructor.
    /// </summary>
    public void SaveCamera(CameraFramingType type, float angle, float dist, float fieldOfView)
    {
        this.framingType = type;
        this.distance = dist;
        this.angle = angle;
        this.fov = fieldOfView;
    }

    public void GetCameraProps()
    {
    }
}
