/*
 * Drives a single top-down orthographic map camera for the MC role: it pans by mouse drag, zooms
 * toward the cursor, follows a FloorZoneActor, or glides smoothly to a target position, zoom and
 * floor. Init must run first, because Update does nothing until IsInitialized is set. Pan, follow
 * and interpolation share state: dragging or zooming cancels an interpolation, and every Pan call
 * cancels following. Zoom is stored as an orthographic size between a minimum and a maximum that
 * come from the viewport height and the floor bounds. Each frame ends by clamping the camera so
 * the view stays over the map.
 */
using UnityEngine;

public class CameraFollow : Singleton<CameraFollow>
{
	public delegate void ZoomHandler();
	/// <summary>
	/// Raised by the OrthographicSize setter whenever a new size is written, including zoom steps
	/// and the per-frame interpolation.
	/// </summary>
	public event ZoomHandler ZoomEvent;

    const float MIN_ORTHOGRAPHIC_SIZE = 10f;

    /// <summary>
    /// The setter clamps into [MinOrthographicSize, MaxOrthographicSize], so a request outside the
    /// range lands on the nearest limit.
    /// </summary>
    public float OrthographicSize
    {
        get { return _camera.orthographicSize; }
        set
        {
            if (_camera.orthographicSize == value)
                return;

            _camera.orthographicSize = Mathf.Clamp(value, MinOrthographicSize, MaxOrthographicSize);
            if(ZoomEvent != null)
            {
                ZoomEvent();
            }
        }
    }

    /// <summary>
    /// The size normalised to 0..1 over the allowed range. For example, with min 10, max 50 and
    /// size 22, the getter gives (22-10)/40 = 0.3, and setting 0.3 gives 10 + 0.3*40 = 22.
    /// </summary>
    public float OrthographicSizeScale
    {
        get
        {
            float range = MaxOrthographicSize - MinOrthographicSize;
            // The range is zero when MaxOrthographicSize falls back to the minimum (for example,
            // with empty floor bounds); the getter then reports 1 instead of dividing by zero.
            if (range <= 0f)
                return 1f;
            return (OrthographicSize - MinOrthographicSize) / range;
        }
        set { OrthographicSize = Mathf.Lerp(MinOrthographicSize, MaxOrthographicSize, Mathf.Clamp01(value)); }
    }
    /// <summary>
    /// The camera viewport rect height, a 0..1 fraction of the screen, used to scale the minimum
    /// size with the viewport.
    /// </summary>
    public float ScaleFactor { get { return _camera.rect.height; } }

    /// <summary>
    /// For example, a viewport half the screen tall gives a minimum size of 10 * 0.5 = 5.
    /// </summary>
    float MinOrthographicSize { get { return MIN_ORTHOGRAPHIC_SIZE * ScaleFactor; } }

    float MaxOrthographicSize
    {
        get
        {
            // Half the floor bounds' depth along z, with the minimum as a floor, so the max is
            // never below the min.
            float mapSize = FloorBounds.extents.z;
            return mapSize < MinOrthographicSize ? MinOrthographicSize : mapSize;
        }
    }

    /// <summary>
    /// World units covered by one screen pixel. For example, size 20 and pixelHeight 800 give
    /// 40/800 = 0.05.
    /// </summary>
    float MetersPerPixel { get { return _camera.orthographicSize * 2f / _camera.pixelHeight; } }
    float PixelsPerMeter { get { return _camera.pixelHeight / (_camera.orthographicSize * 2f); } }
    /// <summary>
    /// Each frame a zoom key is held, the size changes by 30% of its current value, for example 20
    /// to 26 when zooming out.
    /// </summary>
    float ZoomDelta { get { return OrthographicSize * 0.3f; } }

    void Awake()
    {
        // Destroy is deferred until the end of the frame, so a duplicate still fetches its Camera
        // here.
        if (Singleton<CameraFollow>.Instance != this)
        {
            Destroy(gameObject);
        }
        _camera = GetComponent<Camera>();
    }

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Returns early on the two HQ levels, leaving IsInitialized false so Update stays idle.
    /// </summary>
    public void Init()
    {
        if(GameInfo.IsKBEHQ() || GameInfo.GetLevelName() == GameLevels.KBEHQSub.ToString())
        {
            return;
        }
        _floorSelector = Singleton<FloorSelector>.Instance;

        _camera = GetComponent<Camera>();

        // Agents centre on their own avatar; every other role centres on its agent.
        GameObject playerGO = GameInfo.gameRole.Equals(GameRole.Agent) ? GameInfoHelper.GetMyAvatar() : GameInfoHelper.GetMyAgent();
        _playerFloorZoneActor = playerGO.GetComponent<FloorZoneActor>();

        if (!_playerFloorZoneActor)
        {
            _playerFloorZoneActor = playerGO.AddComponent<FloorZoneActor>();
        }

        // Jumps straight to the player at zoom scale 0.3, then follows. The jump also applies the
        // player's floor.
        PanToPlayerWithDefaultZoom(false);
        AutoFollow(_playerFloorZoneActor);

        IsInitialized = true;
    }

    void Update()
    {
        if (IsInitialized == false)
        {
            return;
        }

        // Input and movement run only for the MC after the mission starts, outside the NetworkPC
        // view and while the pause menu is hidden.
        if (MissionFlowManager.gameHasStarted && GameInfo.gameRole == GameRole.MC && 
            HackersControls.instance.activeMCView != MC_View.NetworkPC && PlayerControls.instance.IsPausemenuVisible == false)
        {
            _mouseWithinRect = _camera.pixelRect.Contains(Input.mousePosition);

            // A drag starts only with a press inside this camera's viewport, but it continues
            // while the button is held even if the cursor leaves the viewport.
            if (Input.GetMouseButtonDown(0) && _mouseWithinRect)
                _panEnabled = true;
            else if (!Input.GetMouseButton(0))
                _panEnabled = false;

            DoPan();
            DoZoom();

            if (_isInterpolating)
            {
                // DoPan and DoZoom run first, so a drag or zoom this frame has already cleared
                // _isInterpolating and user input overrides the glide.
                transform.position = Vector3.SmoothDamp(transform.position, _lerpTargetPosition, ref _currentVelo, 0.15f);
                // _minMagnitude is a squared distance, so 0.02 stops the glide within about 0.14
                // units.
                _isInterpolating = (transform.position - _lerpTargetPosition).sqrMagnitude > _minMagnitude;
                
                // A negative target scale means the current Pan call asked for no zoom change.
                // Otherwise, the glide continues until the scale is within 0.001, unless the zoom
                // range has collapsed.
                if (_lerpTargetOrthographicSizeScale >= 0)
                {
                    OrthographicSizeScale = Mathf.SmoothDamp(OrthographicSizeScale, _lerpTargetOrthographicSizeScale, ref _currentVeloF, 0.15f);

                    if (!_isInterpolating && MaxOrthographicSize > MinOrthographicSize)
                        _isInterpolating = Mathf.Abs(OrthographicSizeScale - _lerpTargetOrthographicSizeScale) >= 0.001f;
                }

                // The target floor is applied only once, after both position and zoom have
                // settled.
                if (!_isInterpolating && _lerpTargetFloor >= 0)
                    Singleton<FloorSelector>.Instance.CurrentFloor = _lerpTargetFloor;
            }
            else if (_followingObject != null)
            {
                // Follow copies the target's x and z, keeps the camera height, and sets the floor
                // from the target every frame.
                Vector3 targetPosition = new Vector3(_followingObject.transform.position.x, transform.position.y, _followingObject.transform.position.z);

                transform.position = targetPosition;
                _floorSelector.CurrentFloor = _followingObject.Floor;
            }

            // We may change the shearing of the floor map in the future and this needs to be handled if that happens..
            if (_previousScaleFactor > 0f && _previousScaleFactor != ScaleFactor)
            {
                // Rescales the size by the ratio of the new viewport height to the old one. For
                // example, 30 becomes 15 when the height goes from 1 to 0.5; pixelHeight halves
                // too, so metres per pixel stay the same.
                OrthographicSize = OrthographicSize / _previousScaleFactor * ScaleFactor;
            }

            // Starts at -1 so the first frame only records the value and does not rescale.
            _previousScaleFactor = ScaleFactor;

            // Runs last, so panning, zoom anchoring, following and gliding all end inside the
            // movable area.
            transform.position = ClampPositionWithinTacticalMap(transform.position);
        }
    }

    /// <summary>
    /// Zoom is allowed only when no window is maximised or the maximised window is the tactical
    /// map.
    /// </summary>
    bool CanZoom { get { return NetworkViewLogic.instance.CurrentMaximeWindow == null || NetworkViewLogic.instance.CurrentMaximeWindow is TacticalMapMaximizeInfo; } }
    Vector2 LocalMousePoisiton { get { return new Vector2(Input.mousePosition.x - _camera.pixelRect.xMin, (Input.mousePosition.y - _camera.pixelRect.yMin)); } }
    /// <summary>
    /// The mouse position in viewport pixels, measured from the viewport centre instead of its
    /// bottom-left corner.
    /// </summary>
    Vector2 LocalMousePositionCenterPivot { get { return LocalMousePoisiton - new Vector2(_camera.pixelWidth * 0.5f, _camera.pixelHeight * 0.5f); } }

    void DoZoom()
    {
        if (!_mouseWithinRect)
            return;

        if (!CanZoom)
            return;

		// The world x/z point under the cursor before zooming. Screen y maps to world z because
		// the camera looks down.
		Vector2 preZoomMouseScreenPosition = LocalMousePositionCenterPivot * MetersPerPixel;
		preZoomMouseScreenPosition += new Vector2(transform.position.x, transform.position.z);

        bool hasZoomed = false;
		// If both keys are held, zoom out takes priority.
		if (LAInput.GetKey(Controls.Hacker.ZoomOut))
        {
			OrthographicSize += ZoomDelta;
            _isInterpolating = false;
            hasZoomed = true;
        }
		else if(LAInput.GetKey(Controls.Hacker.ZoomIn))
        {
			OrthographicSize -= ZoomDelta;
            _isInterpolating = false;
            hasZoomed = true;
        }

        // Shifts the camera so the point under the cursor stays put. For example, at 800 px tall,
        // zooming from size 20 to 26 takes a point 100 px right of centre from 5 to 6.5 units, so
        // the camera moves -1.5 in x.
        if (!_followingObject && !_panEnabled && hasZoomed)
        {
            Vector2 postZoomMouseScreenPosition = LocalMousePositionCenterPivot * MetersPerPixel;
            postZoomMouseScreenPosition += new Vector2(transform.position.x, transform.position.z);

            Vector2 translationVector = preZoomMouseScreenPosition - postZoomMouseScreenPosition;
            transform.Translate(translationVector.x, 0, translationVector.y, Space.World);
        }
    }

    void DoPan()
    {
        if (_panEnabled)
        {
            if (_hasPanDelta)
            {
                // previous minus current moves the camera opposite to the mouse, so the map
                // appears to follow the cursor.
                Vector3 deltaPosition = _previousPosition - Input.mousePosition;
                transform.Translate(deltaPosition.x * MetersPerPixel, 0, deltaPosition.y * MetersPerPixel, Space.World);
                _isInterpolating = false;
            }

            // The first frame of a drag only records the mouse position, so the press itself
            // causes no jump.
            _previousPosition = Input.mousePosition;
            _hasPanDelta = true;
            // Dragging ends any follow, and AutoFollow must be called again to resume it.
            _followingObject = null;
        }
        else
        {
            _hasPanDelta = false;
        }
    }

    Bounds MovableBounds
    {
        get
        {
            // Subtract half the screen. We want the map to only be translatable, so that no part can be seen outside of the bounds.
            Bounds bounds = FloorBounds;

            // Shrinks the allowed area by half the viewport's world width and height on each side. The result
            // is floored at 0, which pins the camera to the map centre.
            float x = Mathf.Max(bounds.size.x - _camera.pixelWidth * MetersPerPixel, 0);
            float z = Mathf.Max(bounds.size.z - _camera.pixelHeight * MetersPerPixel, 0);
            // For example, a 100-unit-wide map with a viewport 40 units wide allows centre
            // positions across a 60-unit span, 30 either side of the map centre.
            bounds.size = new Vector3(x, bounds.size.y, z);

            return bounds;
        }
    }

    Vector3 ClampPositionWithinTacticalMap(Vector3 position)
    {
        Bounds bounds = MovableBounds;
        // The height comes from the current camera position, not from the argument; only x and z
        // are taken from position.
        Vector3 result = transform.position;
        result.x = Mathf.Clamp(position.x, bounds.min.x, bounds.max.x);
        result.z = Mathf.Clamp(position.z, bounds.min.z, bounds.max.z);
        return result;
    }

    /// <summary>
    /// Clamps for a given size rather than the current one, so an interpolation target fits the
    /// zoom the glide will end at.
    /// </summary>
    Vector3 ClampPositionWithinTacticalMap(Vector3 position, float orthographicSize)
    {
        float scale = orthographicSize * 2f / _camera.pixelHeight;
        Bounds bounds = FloorBounds;
        float x = Mathf.Max(bounds.size.x - _camera.pixelWidth * scale, 0);
        float z = Mathf.Max(bounds.size.z - _camera.pixelHeight * scale, 0);
        bounds.size = new Vector3(x, bounds.size.y, z);

        Vector3 result = transform.position;
        result.x = Mathf.Clamp(position.x, bounds.min.x, bounds.max.x);
        result.z = Mathf.Clamp(position.z, bounds.min.z, bounds.max.z);
        return result;
    }

    public void AutoFollowPlayer()
    {
        AutoFollow(_playerFloorZoneActor);
    }

    /// <summary>
    /// Passing null stops following on the next frame, the same as AutoFollowCancel.
    /// </summary>
    public void AutoFollow(FloorZoneActor followingObject)
    {
        _followingObject = followingObject;
    }

    public void AutoFollowCancel()
    {
        _followingObject = null;
    }

    public void PanToPlayer(bool interpolate)
    {
        Pan(_playerFloorZoneActor.transform.position, _playerFloorZoneActor.Floor, interpolate);
    }

    public void PanToPlayerWithDefaultZoom(bool interpolate)
    {
        PanWithDefaultZoom(_playerFloorZoneActor.transform.position, _playerFloorZoneActor.Floor, interpolate);
    }

    /// <summary>
    /// Without interpolation, the camera jumps at once and any glide in progress is dropped.
    /// </summary>
    public void Pan(Vector3 position, bool interpolate)
    {
        _followingObject = null;

        if (!interpolate)
        {
            _isInterpolating = false;
            transform.position = ClampPositionWithinTacticalMap(position);
        }
        else
        {
            // The value -1 for both the zoom target and the floor target means no change to that
            // part when the glide finishes.
            _lerpTargetOrthographicSizeScale = -1;
            _lerpTargetPosition = ClampPositionWithinTacticalMap(position);
            _lerpTargetFloor = -1;
            _isInterpolating = true;
        }
    }

    public void Pan(Vector3 position, int floor, bool interpolate)
    {
        Pan(position, interpolate);
        // Must follow the inner Pan call, which resets _lerpTargetFloor to -1.
        _lerpTargetFloor = floor;
        if (!interpolate && floor >= 0)
            Singleton<FloorSelector>.Instance.CurrentFloor = floor;
    }
    
    public void Pan(Vector3 position, float zoomLevel, bool interpolate)
    {
        _followingObject = null;

        if (!interpolate)
        {
            _isInterpolating = false;
            // Min means this can only zoom in. For example, a current scale of 0.6 with zoomLevel
            // 0.3 becomes 0.3, while a current scale of 0.2 stays 0.2. It is set before clamping,
            // so the clamp uses the new size.
            OrthographicSizeScale = Mathf.Min(zoomLevel, OrthographicSizeScale);
            transform.position = ClampPositionWithinTacticalMap(position);
        }
        else
        {
            _lerpTargetOrthographicSizeScale = Mathf.Min(zoomLevel, OrthographicSizeScale);
            // The target scale is turned back into a size so the target position is clamped for
            // the final zoom.
            _lerpTargetPosition = ClampPositionWithinTacticalMap(position, Mathf.Lerp(MinOrthographicSize, MaxOrthographicSize, _lerpTargetOrthographicSizeScale));
            _lerpTargetFloor = -1;
            _isInterpolating = true;
        }
    }

    public void Pan(Vector3 position, int floor, float zoomLevel, bool interpolate)
    {
        Pan(position, zoomLevel, interpolate);
        _lerpTargetFloor = floor;
        if (!interpolate && floor >= 0)
            Singleton<FloorSelector>.Instance.CurrentFloor = floor;
    }

    public void PanWithDefaultZoom(Vector3 position, bool interpolate)
    {
        // A default scale of 0.3, which is still limited to zooming in only.
        Pan(position, 0.3f, interpolate);
    }

    public void PanWithDefaultZoom(Vector3 position, int floor, bool interpolate)
    {
        Pan(position, floor, 0.3f, interpolate);
    }

    Bounds FloorBounds
    {
        get
        {
            // Without a FloorManager, the bounds are empty at the origin, which pins the camera to
            // (0, y, 0) and makes the maximum size equal the minimum.
            return Singleton<FloorManager>.IsInstantiated
                ? Singleton<FloorManager>.Instance.FloorZoneBounds
                : new Bounds();
        }
    }

    /// <summary>
    /// A negative value means no floor change when a glide completes.
    /// </summary>
    int _lerpTargetFloor = -1;
    float _previousScaleFactor = -1f;

    FloorZoneActor _followingObject;
    FloorZoneActor _playerFloorZoneActor;
    Camera _camera;
    bool _panEnabled;
    bool _mouseWithinRect;
    FloorSelector _floorSelector;
    bool _hasPanDelta;
    Vector3 _previousPosition;
    bool _isInterpolating;
    Vector3 _lerpTargetPosition;
    float _lerpTargetOrthographicSizeScale;
    Vector3 _currentVelo = Vector3.zero;
    float _currentVeloF;
    /// <summary>
    /// The squared-distance threshold that ends the position glide, and it can be edited in the
    /// inspector.
    /// </summary>
    [SerializeField]
    float _minMagnitude = 0.02f;
}
