/*
 * Builds the tactical map's floor buttons once and sets each floor label's font size to match the
 * map's maximised state. The first call, when no child labels exist, creates one button per floor
 * name under this object, gives each its floor index and upper-cased name, and repositions the
 * grid. Later calls only resize the labels found at the start of the call.
 */
using UnityEngine;

public class FloorSelectorButtonsManager : MonoBehaviour {
	public static FloorSelectorButtonsManager instance;

	public GameObject buttonPrefab;
	TacticalMapMaximizeInfo tacticalMapMaximizeInfo;

	void Awake() {
		instance = this;
		tacticalMapMaximizeInfo = GameObject.FindGameObjectWithTag("TacticalMap").GetComponent<TacticalMapMaximizeInfo>();
	}

	public void InitilializeTacticalMapFloorButtons() {
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		if(labels.Length == 0) {
			string[] floors = Singleton<FloorManager>.Instance.FloorNames;
			// The loop runs from the highest floor index down, so the last floor's button is
			// created first.
			for(int i = floors.Length - 1; i > -1; i--) {
				GameObject floorButtonInstance;
				if(labels.Length == 0) {
					floorButtonInstance = Instantiate(buttonPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				}
				else {
					floorButtonInstance = transform.GetChild(i).gameObject;
				}
				floorButtonInstance.transform.parent = transform;
				floorButtonInstance.transform.localPosition = Vector3.zero;
				floorButtonInstance.transform.localScale = Vector3.one;
				floorButtonInstance.GetComponent<ShowFloor>().SetFloor(i);			
				UILabel label = floorButtonInstance.GetComponent<ShowFloor>().LabelFloor;
				label.text = floors[i].ToUpper();
				// The maximised view uses size 9 and the normal view 18.
				if(TacticalMapMaximized()) {
					label.fontSize = 9;
				}
				else {
					label.fontSize = 18;
				}
			}
			gameObject.GetComponent<UIGrid>().Reposition();
		}
		// labels is gathered before any buttons are created, so on the first call this loop does
		// nothing; the new buttons were sized above.
		for(int i = 0; i < labels.Length; i++) {
			if(TacticalMapMaximized()) {
				labels[i].fontSize = 9;	
			}
			else {
				labels[i].fontSize = 18;
			}
		}
	}

	private bool TacticalMapMaximized() {
		if(tacticalMapMaximizeInfo.isInMaximizedView) {
			return true;
		}
		else {
			return false;
		}
	}
}
