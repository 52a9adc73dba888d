/*
 * Keeps minimap markers in step with the floor being viewed. Init picks the local player object by
 * role, attaches a FloorZoneActor if needed, and subscribes to zone changes of the player and of
 * every actor FloorManager tracks, now or later. The player's first zone change that has a latest
 * zone sets the starting floor; later player changes only raise PlayerChangedFloorEvent. Changing
 * CurrentFloor moves each actor's markers and each static floor list to the MinimapActive or
 * MinimapInactive layer, then raises FloorChangedEvent.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class FloorSelector : Singleton<FloorSelector> {
	public delegate void FloorChangedHandler(FloorSelector sender);
	public delegate void PlayerChangedFloorHandler(FloorSelector sender);

	public event FloorChangedHandler FloorChangedEvent;
	public event PlayerChangedFloorHandler PlayerChangedFloorEvent;

	[HideInInspector]
	public List<GameObject> orderedFloorList;

	[SerializeField][HideInInspector]
	private FloorManager _floorManager;

	private GameObject _player;
	private GameObject _playerMarker;
	private FloorZoneActor _playerFloorActor;

	private bool _hasInitialized;

	private int _currentFloor;

	public bool HasInitialized { get { return _hasInitialized; } }

	public int CurrentFloor {
		get { return _currentFloor; }
		set {
			if (_currentFloor == value) return;
			_currentFloor = value;
			OnFloorChanged();
		}
	}

	public int PlayerFloor {
		get {
			if (_playerFloorActor == null) return -1;
			if (_playerFloorActor.LatestZone == null) return -1;
			return _playerFloorActor.LatestZone.Floor;
		}
	}

	void Awake () {
		// A duplicate instance destroys its own object and never caches FloorManager.
		if (Instance != this) {
			Destroy(gameObject);
			return;
		}

		_floorManager = Singleton<FloorManager>.Instance;
	}

	public void Init () {
		// When GameInfo.IsAlnevan is set, no player, marker or subscriptions are set up.
		if (GameInfo.IsAlnevan) return;

		if (GameInfo.gameRole == GameRole.MC) {
			_player = GameInfoHelper.GetMyAgent();
		} else if (GameInfo.gameRole == GameRole.Agent) {
			_player = GameInfoHelper.GetMyAvatar();
		}
		
		_playerFloorActor = _player.GetComponent<FloorZoneActor>();
		
		if(!_playerFloorActor)
		{
			_playerFloorActor = _player.AddComponent<FloorZoneActor>();
		}
		
		_playerFloorActor.ZonesChangedEvent += OnPlayerZonesChanged;

		_playerMarker = _player.GetComponent<GetTacticalMapReferences>().marker;

		foreach (FloorZoneActor actor in _floorManager.Actors) {
			actor.ZonesChangedEvent += OnZonesChanged;
		}

		_floorManager.FloorZoneActorAddedEvent += OnFloorZoneActorAdded;
		_floorManager.FloorZoneActorRemovedEvent += OnFloorZoneActorRemoved;

		OnFloorChanged();
	}

	void OnFloorZoneActorAdded (FloorZoneActor actor) {
		actor.ZonesChangedEvent += OnZonesChanged;
	}

	void OnFloorZoneActorRemoved (FloorZoneActor actor) {
		actor.ZonesChangedEvent -= OnZonesChanged;
	}

	void OnPlayerZonesChanged (object sender) {
		if (!_hasInitialized && _playerFloorActor.Zones.Any() && _playerFloorActor.LatestZone != null) {
			CurrentFloor = _playerFloorActor.LatestZone.Floor;
			_hasInitialized = true;
		}

		if (PlayerChangedFloorEvent != null) {
			PlayerChangedFloorEvent(this);
		}
	}

	void OnZonesChanged (object sender) {
		FloorZoneActor actor = (FloorZoneActor)sender;
		RefreshActor(actor);
	}

	void OnFloorChanged () {
		// Out-of-range floors skip all refreshing and the event. For example, floor 3 with three
		// static lists (0 to 2) leaves every layer unchanged and raises no FloorChangedEvent.
		if (CurrentFloor < 0 || CurrentFloor >= _floorManager.StaticFloorMembers.Length) return;

		foreach (FloorZoneActor actor in _floorManager.Actors) {
			RefreshActor(actor);
		}

		foreach (FloorMemberList list in _floorManager.StaticFloorMembers) {
			if (list.FloorNumber != CurrentFloor) {
				RefreshFloorMemberList(list);
			}
		}

		// This list is picked by array position, while the loop above matched by FloorNumber; its
		// layer still comes from comparing its own FloorNumber with the current floor.
		RefreshFloorMemberList(_floorManager.StaticFloorMembers[CurrentFloor]);

		if (FloorChangedEvent != null) FloorChangedEvent(this);
	}

	void RefreshActor (FloorZoneActor actor) {
		if (!actor.MarkerObjects.Any()) return;

		int newLayer;
		// An actor counts as on the current floor if its Floors include it or its single Floor
		// equals it.
		if (actor.Floors.Contains(CurrentFloor) || actor.Floor == CurrentFloor) {
			newLayer = LayerMask.NameToLayer("MinimapActive");
		} else {
			newLayer = LayerMask.NameToLayer("MinimapInactive");
		}
		actor.SetMarkersLayer(newLayer);
	}

	void RefreshFloorMemberList(FloorMemberList list) {
		int newLayer = LayerMask.NameToLayer(list.FloorNumber == _currentFloor ? "MinimapActive" : "MinimapInactive");
		
		foreach (GameObject marker in list.Markers) {
			// Destroyed markers compare false in Unity and are skipped.
			if (!marker) continue;
			marker.layer = newLayer;
		}
	}
}
