/*
 * Scales a map icon with the minimap camera's zoom on the mission-control side and can add a
 * pulsing swell. On hover it swaps the sprite on the selection object of the parent SetMapIcon. In
 * single-player Agent role, the scale seen on enable is stored and restored whenever the hacker
 * view is switched off. Start subscribes to that switch and OnDestroy unsubscribes.
 */
using UnityEngine;

public class ControlMapIconScale : MonoBehaviour {
	public delegate void IconHoveredHandler (bool isOver);
	public event IconHoveredHandler IconHoveredEvent;

	private CameraFollow minimapCamera;

	public float inverseZoomScale = 60f;
	public bool IsPulsing {get;set;}
	public bool IsPingPong;
	private float scaleTweenSize = 1f;

	public GameObject relatedObjectiveGO;
	private TacticalMapMaximizeInfo tacticalMapMaximizeInfo;

	private float zoomScaleFactor;
	private SetMapIcon mapIconController;

	/// <summary>
	/// Captured in OnEnable only in single-player Agent role; otherwise it stays Vector3.one.
	/// </summary>
	private Vector3 initialLocalScale = Vector3.one;

	void Awake()
	{
		minimapCamera = Singleton<CameraFollow>.Instance;
		mapIconController = GetComponentInParent<SetMapIcon>();
	}

	// Use this for initialization
    void Start()
    {
		tacticalMapMaximizeInfo = TacticalMapMaximizeInfo.instance;

		PlayerControls.instance.HackerSideSwitched += UpdateZoomInAgent;

		if(GetComponent<MarkerHandler>() != null)
		{
			UpdateZoomInAgent(false);
		}
    }

	void OnMaximise()
	{

	}

	void OnMinimise()
	{

	}

	void UpdateZoomInAgent(bool isHackerViewActive)
	{
		if(!isHackerViewActive && GameInfo.IsSingle())
		{
			gameObject.transform.localScale = initialLocalScale;
		}
	}

	private void OnEnable() {
		if (GameInfo.IsSingle() && GameInfo.gameRole == GameRole.Agent) {
			initialLocalScale = gameObject.transform.localScale;
		}
	}

	void OnDestroy() {
		if (PlayerControls.instance != null) {
			PlayerControls.instance.HackerSideSwitched -= UpdateZoomInAgent;
		}

		if (Singleton<CameraFollow>.IsInstantiated) {
			Singleton<CameraFollow>.Instance.ZoomEvent -= UpdateZoom;
		}
	}

	// Update is called once per frame
	void LateUpdate()
	{
		if(MissionFlowManager.gameHasStarted && GameInfo.gameRole == GameRole.MC)
		{
			// Icons on the inactive minimap layer keep whatever scale they already had.
			if(gameObject.layer == GameLayer.MinimapInactiveLayer){
				return;
			}

			if (!Singleton<CameraFollow>.IsInstantiated) {
				return;
			}

			if (!Singleton<CameraFollow>.Instance.IsInitialized) {
				return;
			}

			float scale = GetZoomScale();

			// The pulse adds |sin(10·t)|·scale·0.3, so a base scale of 2 swings between 2 and 2.6
			// and peaks about every 0.31 s.
			if(this.IsPulsing || this.IsPingPong)
			{
				float yScale = 0.3f;
				float yFrequency = 10f;
				float delta = Mathf.Abs(Mathf.Sin(Time.time*yFrequency)) * scale * yScale;
				scale = scale + delta;
			}

			// The scale is written only when X differs, and all three axes are then set to the
			// same value.
			if (transform.localScale.x != scale)
			{
				transform.localScale = new Vector3(scale, scale, scale);
			}
		}
    }

	public void UpdateZoom()
	{
	}

	public void ActivateRelatedObjectiveGO()
	{
		if (MissionFlowManager.gameHasStarted && GameInfo.gameRole == GameRole.Agent && relatedObjectiveGO != null)
		{
			relatedObjectiveGO.SetActive(true);
		}
	}


	/// <summary>
	/// Orthographic size divided by 60 times the camera's ScaleFactor. Example: size 120 with
	/// ScaleFactor 1 gives a scale of 2.
	/// </summary>
	float GetZoomScale()
	{
		return minimapCamera.OrthographicSize / (60f * minimapCamera.ScaleFactor);
	}

	protected void OnHover(bool isOver)
	{
		// With no SetMapIcon parent or no selection object there is nothing to show.
		if (!mapIconController || mapIconController.selection == null)
			return;

		// A selected icon keeps the select cursor sprite whatever the hover state. Otherwise the
		// selection is visible only while hovered, using the bracket hover sprite.
		if (mapIconController.IsSelected)
		{
			mapIconController.selection.GetComponent<UISprite>().spriteName = "SelectCursorComputer";
		}
		else
		{
			mapIconController.selection.SetActive(isOver);

			if (isOver)
			{
				mapIconController.selection.GetComponent<UISprite>().spriteName = "IconSelectionBracketHover";
			}
			else
			{
				mapIconController.selection.GetComponent<UISprite>().spriteName = "SelectCursorComputer";
			}
		}
	}
}
