/*
 * Gives a marker object its material from a name-keyed table of loaded materials. Start loads the
 * table once, and each Update picks a marker type and, for enemies, a state. SetMarkerMaterial
 * turns these into a key and puts that material on the renderer if the key exists.
 */
using UnityEngine;
using System.Collections.Generic;
/*
This script governs the look of the markers - currently static.
*/
public class MarkerMat: MonoBehaviour{

	public string markerMaterial;
	public MarkerType markerType;
	public EnemyMarkerState enemyMarkerState;
	Dictionary<string,Material> matDict = new Dictionary<string,Material>();
	//set enemy states

	public enum EnemyMarkerState{
		Tagged,
		Dead,
		Shooting,
		SmallBribe,
		BigBribe,
		Untagged
	}

	public enum MarkerType{
		Player,
		Enemy,
		Waypoint,
		Civilian
	}

	void Start(){
		//populate dictionary for lookup.

		string path = "Materials/HUD/Markers/";
		// Keys must match the strings SetMarkerMaterial writes. Adding the same key twice would
		// throw, so this table is filled only once, in Start.
		matDict.Add("Tagged",Resources.Load(path + "EnemyMarkers/TaggedEnemyMarker") as Material);
		matDict.Add("SmallBribe",Resources.Load(path + "EnemyMarkers/BribedEnemyMarker") as Material);
		// Both bribe states share one material asset.
		matDict.Add("BigBribe",Resources.Load(path + "EnemyMarkers/BribedEnemyMarker") as Material);
		matDict.Add("Dead",Resources.Load(path + "EnemyMarkers/DeadEnemyMarker") as Material);
		matDict.Add("Shooting",Resources.Load(path + "EnemyMarkers/ShootingEnemyMarker") as Material);
		matDict.Add("Untagged",Resources.Load(path + "EnemyMarkers/UntaggedEnemyMarker") as Material);
		//miscelaneous markers
		matDict.Add("Civilian",Resources.Load(path + "CivilianMarker") as Material);
		matDict.Add("Player",Resources.Load(path + "PlayerMarker") as Material);
		matDict.Add("Waypoint",Resources.Load(path + "WaypointMarker") as Material);
	}
	void Update(){
		markerType = GetMarkerType();
		if(markerType == MarkerType.Enemy){
			// The enemy state is read only for enemy markers, and other types keep the last state.
			enemyMarkerState = GetEmemyState();
		}
		SetMarkerMaterial();
	}

	EnemyMarkerState GetEmemyState(){
		return EnemyMarkerState.Dead;
	}

	MarkerType GetMarkerType(){
		return MarkerType.Player;
	}


	//this governs material type.
	void SetMarkerMaterial(){
		if(markerType == MarkerType.Enemy){
			switch(enemyMarkerState){
			case EnemyMarkerState.Tagged:
				markerMaterial = "Tagged";
				break;
			case EnemyMarkerState.SmallBribe:
				markerMaterial = "SmallBribe";
				break;
			case EnemyMarkerState.BigBribe:
				markerMaterial = "BigBribe";
				break;
			case EnemyMarkerState.Dead:
				markerMaterial = "Dead";
				break;
			case EnemyMarkerState.Shooting:
				markerMaterial = "Shooting";
				break;
			default:
				markerMaterial = "Untagged";
				break;
			}
		}
		else{
			//standard markers only.
			switch(markerType){
			case MarkerType.Civilian:
				markerMaterial = "Civilian";
				break;
			case MarkerType.Player:
				markerMaterial = "Player";
				break;
			case MarkerType.Waypoint:
				markerMaterial = "Waypoint";
				break;
			}
		}

		//this sets the material by state.
		if(matDict.ContainsKey(markerMaterial)){
				renderer.material = matDict[markerMaterial];
			}
	}
}
