/*
 * Redraws the tactical-map vector lines in 3D from this camera's pre-render callback, but only
 * after something that can change what the map shows. Awake collects the enabled
 * LineDataVisualisers that are not among the floor manager's excluded objects, and hooks the map's
 * maximise and minimise events. Start hooks floor changes, camera zoom, hacker-side switches and
 * each door's state and animation events. Each handler only sets _doPreRender, and OnPreRender,
 * once the mission has started, draws for two frames before clearing it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;

public class CameraPreRender : MonoBehaviour
{
	private LineDataVisualiser[] lines;
	private CameraFollow _tacticalMapCamera;

	[SerializeField] private Camera _camera;
	private int frameCount = 0;
	
	private bool _doPreRender = true;

	
	private void Awake()
	{
		// Null entries are filtered out first because ToDictionary cannot take a null key; the
		// dictionary gives fast lookups for the filter below.
		Dictionary<GameObject, GameObject> excludedObjects = Singleton<FloorManager>.Instance.ExcludedObjects.Where(e => e != null).ToDictionary(e => e, e => e);

		// The set of lines is fixed here, so visualisers created or enabled later are not redrawn.
		lines = FindObjectsOfType<LineDataVisualiser>().Where(ldv => ldv.enabled && !excludedObjects.ContainsKey(ldv.gameObject)).ToArray();

		TacticalMapMaximizeInfo tmmi = GameObject.FindGameObjectWithTag("TacticalMap").GetComponent<TacticalMapMaximizeInfo>();
		tmmi.MaximiseTacticalMapEvent += OnMaximise;
		tmmi.MinimiseTacticalMapEvent += OnMinimise;
		_tacticalMapCamera = GetComponent<CameraFollow>();
		_camera = GetComponent<Camera>();
	}

	private void Start()
	{
		Singleton<FloorSelector>.Instance.FloorChangedEvent += Instance_FloorChangedEvent;

		if (_tacticalMapCamera)
		{
			_tacticalMapCamera.ZoomEvent += ZoomEvent;
		}

		// Any switch of hacker side requests a redraw; the flag passed in is ignored.
		PlayerControls.instance.HackerSideSwitched += delegate(bool isHackerViewActive) { ZoomEvent(); };

		DoorManager[] doors = FindObjectsOfType<DoorManager>();
		foreach (DoorManager door in doors)
		{
			door.ClosingAnimationCompleted += DmOnClosingAnimationCompleted;
			door.OpeningAnimationCompleted += DmOnOpeningAnimationCompleted;
			door.ChangedDoorState += OnChangedDoorState;
		}
	}

	/// <summary>
	/// Register a doorstate change.
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="newDoorState"></param>
	private void OnChangedDoorState(object sender, DoorState newDoorState)
	{
		_doPreRender = true;
	}

	/// <summary>
	/// Register the completion of the open animation and temporarily unlock the tmap update.
	/// </summary>
	/// <param name="sender"></param>
	private void DmOnOpeningAnimationCompleted(DoorManager sender)
	{
		_doPreRender = true;
	}

	/// <summary>
	/// Register the completion of the close animation and temporarily unlock the tmap update.
	/// </summary>
	/// <param name="sender"></param>
	private void DmOnClosingAnimationCompleted(DoorManager sender)
	{
		_doPreRender = true;
	}

	private void Instance_FloorChangedEvent(FloorSelector sender)
	{
		_doPreRender = true;
	}

	private void ZoomEvent()
	{
		_doPreRender = true;
	}
	
	private void OnMaximise()
	{
		_doPreRender = true;
	}
	private void OnMinimise()
	{
		_doPreRender = true;
	}

	private void PreRenderLines()
	{
		if (!_doPreRender)
			return;
		
		// A request is served for two frames: the first call leaves frameCount at 1, the second
		// raises it to 2, resets it and clears the flag, and both frames draw.
		frameCount++;
		if (frameCount > 1)
		{
			frameCount = 0;
			_doPreRender = false;
		}
		
		_camera = GetComponent<Camera>();

		for (int i = 0; i < lines.Length; i++)
		{
			// The culling mask is saved before VectorLine.SetCamera and written back after it, so
			// the camera keeps its own mask whatever SetCamera does.
			LayerMask cullingMask = _camera.cullingMask;
			VectorLine.SetCamera(_camera, true);
			_camera.cullingMask = cullingMask;

			// A destroyed visualiser tests false through Unity's object bool, so it logs an error
			// instead of throwing.
			if (lines[i] && lines[i].line != null)
			{
				lines[i].line.Draw3D(lines[i].transform);
			}
			else
			{
				Debug.LogError("Error drawing lines");
			}
		}

	}


	private void OnPreRender()
	{
		if (MissionFlowManager.gameHasStarted)
		{
			PreRenderLines();
		}
	}
}
