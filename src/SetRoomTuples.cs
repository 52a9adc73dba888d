/*
 * Builds the lobby room list: CreateRoomList destroys existing rows, adds one
 * SetAvailableGameTuple row per Photon room under the grid, hooks each to this object's scroll
 * view, then repositions the grid and toggles the join button and empty-list warning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SetRoomTuples : MonoBehaviour {
	public GameObject tuplePrefab;
	public GameObject warning;
	public GameObject joinGameButton;
	
	/// <summary>
	/// Rows from the last rebuild; ResetGamesList creates the list, so it must run before any row
	/// is added.
	/// </summary>
	List<GameObject> tuples;
	public GameObject grid;
	
	/// <summary>
	/// The most recent Awake overwrites the static instance.
	/// </summary>
	public static SetRoomTuples instance;
	// Use this for initialization
	void Awake () {
		instance = this;
	}
	
	void Start () {

	}
	
	public void CreateRoomList()
	{
		ResetGamesList();
		RoomInfo[] rooms = PhotonNetwork.GetRoomList();
		for (int i = 0; i < rooms.Length; i++) {
			GameObject roomTuple = NGUITools.AddChild(grid, tuplePrefab);
			roomTuple.transform.localScale = new Vector3(1f, 1f, 1f);
			roomTuple.GetComponent<SetAvailableGameTuple>().room = rooms[i];
			roomTuple.GetComponent<SetAvailableGameTuple>().gameName.text = rooms[i].name;
			
			roomTuple.GetComponent<UIDragScrollView>().scrollView = GetComponent<UIScrollView>();
			roomTuple.GetComponent<UIDragScrollView>().scrollView.ResetPosition();
			tuples.Add(roomTuple);
		}
		grid.GetComponent<UIGrid>().Reposition();
		
		// The room list is queried again here instead of reusing rooms.
		if (PhotonNetwork.GetRoomList().Length > 0)
		{
			DisableEmptyGameWarning();
			NGUITools.SetActive(joinGameButton, true);
		}
		else
		{
			NGUITools.SetActive(joinGameButton, false);
			// The warning stays visible until a rebuild finds at least one room.
			warning.SetActive(true);
		}
	   
	}
	
	IEnumerator WaitToReposition()
	{
		yield return new WaitForSeconds(0.05f);
		GetComponent<UIGrid>().repositionNow = true;
		yield return null;
	}
	
	
	void ResetGamesList()
	{
		if(tuples == null)
		{
			tuples = new List<GameObject>();
		}
		for (int i = 0; i < tuples.Count; i++) {
			Destroy(tuples[i]);
		}
		tuples.Clear();
	}
	
	void DisableEmptyGameWarning() {
		warning.SetActive(false);
	}
}
