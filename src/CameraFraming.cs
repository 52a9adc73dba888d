/*
 * Holds one dialog camera setup and overwrites it from a fixed table of presets. The setup is
 * field of view, angle, distance, near clip plane, framing factor and offset. SetFraming turns a
 * CName into one of four preset methods plus a mirror flag. Each preset method passes its
 * constants to the private SetCameraFraming, the one place where these values and the type are
 * written. Callers read the public fields afterwards, and a new preset replaces every value of the
 * previous one.
 */
using UnityEngine;

public class CameraFraming
{
    public enum FramingType { closeUp, closeUp45, closeUpSide, closeUpExtreme }

    // unity camera
    public float fov;
    public float angle;
    public float distance;
    public float nearClipPlane;

    // current state of framing
    private FramingType type;

    // dof data
    public DepthOfFieldDTO depthOfFieldData;

    public float offset;
    public float framingFactor;

    // constructors
    public CameraFraming()
    {
        SetCameraFraming(0f, 0f, 0f, 0f, 1f, FramingType.closeUp, 0f);
    }

    public CameraFraming(float fov, float angle, float distance, float nearClipPlane, float framingFactor, FramingType type, float offset)
    {
        SetCameraFraming(fov, angle, distance, nearClipPlane, framingFactor, type, offset);
    }

    /// <summary>
    /// The mirrored preset flips the sign of both angle and offset and keeps the rest, e.g. 7 and
    /// 0.05 become -7 and -0.05.
    /// </summary>
    public void CloseUpFraming(bool negative)
    {
        if (!negative)
        {
            SetCameraFraming(10, 7, 2.5f, 1, 0.5f, FramingType.closeUp, 0.05f);
        }
        else
        {
            SetCameraFraming(10, -7, 2.5f, 1, 0.5f, FramingType.closeUp, -0.05f);
        }
    }

    public void CloseUp45Framing(bool negative)
    {
        if (!negative)
        {
            SetCameraFraming(10, 25, 2.75f, 1, 0.5f, FramingType.closeUp45, 0.1f);
        }
        else
        {
            SetCameraFraming(10, -25, 2.75f, 1, 0.5f, FramingType.closeUp45, -0.1f);
        }
    }

    public void CloseUpSideFraming(bool negative)
    {
        if (!negative)
        {
            SetCameraFraming(10, 60, 2.75f, 1, 0.5f, FramingType.closeUpSide, 0.1f);
        }
        else
        {
            SetCameraFraming(10, -60, 2.75f, 1, 0.5f, FramingType.closeUpSide, -0.1f);
        }
    }

    /// <summary>
    /// Uses half the field of view of the other presets, 5 instead of 10, together with the
    /// smallest offset, 0.025.
    /// </summary>
    public void CloseUpExtremeFraming(bool negative)
    {
        if (!negative)
        {
            SetCameraFraming(5, 7, 2.75f, 1, 0.5f, FramingType.closeUpExtreme, 0.025f);
        }
        else
        {
            SetCameraFraming(5, -7, 2.75f, 1, 0.5f, FramingType.closeUpExtreme, -0.025f);
        }
    }

    public void SetFraming(CName framingType)
    {
        // Right variants pass true, giving a negative angle and offset, and left variants pass
        // false; any other CName falls back to the right straight close-up.
        switch (framingType)
        {
            case CName.CloseUpStraightRight:
                this.CloseUpFraming(true);
                break;
            case CName.CloseUpStraightLeft:
                this.CloseUpFraming(false);
                break;
            case CName.CloseUp45Right:
                this.CloseUp45Framing(true);
                break;
            case CName.CloseUp45Left:
                this.CloseUp45Framing(false);
                break;
            case CName.CloseUpSideRight:
                this.CloseUpSideFraming(true);
                break;
            case CName.CloseUpSideLeft:
                this.CloseUpSideFraming(false);
                break;
            case CName.CloseUpExtremeRight:
                this.CloseUpExtremeFraming(true);
                break;
            case CName.CloseUpExtremeLeft:
                this.CloseUpExtremeFraming(false);
                break;
            default:
                this.CloseUpFraming(true);
                break;
        }
    }

    private void SetCameraFraming(float fov, float angle, float distance, float nearClipPlane, float framingFactor, FramingType type, float offset)
    {
        this.fov = fov;
        this.angle = angle;
        this.distance = distance;
        this.type = type;
        this.nearClipPlane = nearClipPlane;
        this.framingFactor = framingFactor;
        this.offset = offset;
    }
}
