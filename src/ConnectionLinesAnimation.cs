/*
 * Draws the network-view connection lines between two nodes, either all at once after a delay or
 * one segment after another. Each public entry point turns two node ids into nodes with
 * NetworkViewConnection and collects the chain of segments between them with GetVectorLineList. It
 * then starts a coroutine by name and passes its arguments in an object array, whose slot order
 * must match the casts inside the coroutine. The coroutines set each VectorLine's drawEnd and the
 * lineState of the SetOriginEnd on the segment's GameObject. The shared hasInterruption flag stops
 * delayed draws, and it makes running segment animations roll back every segment tracked in
 * connectingLinesList.
 */
using UnityEngine;
using System.Collections;
using Vectrosity;
using System.Collections.Generic;
using System.Linq;

public class NetworkViewConnection{
	/// start node of the connection
	public NetworkViewIconInfo	start;
	/// end node of the connection 
	public NetworkViewIconInfo	end;
	
	public NetworkViewConnection(){}
	
	/// <summary>
	/// Uses only its arguments and returns a new connection, not the instance it is called on.
	/// List.Find returns null when no button has the id, and callers use start and end directly, so
	/// both ids must exist in buttons.
	/// </summary>
	public NetworkViewConnection GetConnection(string startNodeID, string endNodeID, List <NetworkViewIconInfo> buttons){
		NetworkViewConnection connection = new NetworkViewConnection();
		connection.start = buttons.Find(node => node.id == startNodeID);
		connection.end = buttons.Find(node => node.id == endNodeID);
		return connection;
	}
}

/// <summary>
/// A segment counts as fully drawn when its drawEnd equals lineQuality, and as empty at 0.
/// connectingLinesList keeps, for each index passed to AnimateLines, the segments that are being
/// animated, so an interruption can reset them all.
/// </summary>
public class ConnectionLinesAnimation : MonoBehaviour {
	/// Quality on the line, 15 by default
	[HideInInspector]
	public float								lineQuality = 15;
	/// is there any change needed for the lines
	[HideInInspector]
	public bool									hasInterruption = true;
	/// network view buttons
	public List <NetworkViewIconInfo>			networkViewButtons = new List <NetworkViewIconInfo>();
	/// connecting lines list
	public List <List <VectorLineGameObject>>	connectingLinesList = new List <List <VectorLineGameObject>>();
	/// networks buttons
	private List <NetworkViewIconInfo>			networkList = new List <NetworkViewIconInfo>();
	
	void Start(){
		// networkViewButtons is filled only here, so a lookup by id that runs before Start finds
		// no nodes.
		networkViewButtons.AddRange(FindNetworkViewHelper.GetNetworkviewIconInfoList());
	}
	
	/// <summary>
	/// The segments are taken from the connected layer. The plain and cracked layers are first
	/// redrawn fully and marked Cracked. After the delay, the connected segments go to drawEnd 0
	/// and the Disconnected state.
	/// </summary>
	public void ImmediateDisconnectionLines(string startNodeName, string endNodeName, float delay){
		
		NetworkViewConnection connection = new NetworkViewConnection();
		connection = connection.GetConnection(startNodeName, endNodeName, networkViewButtons);
		
		GameObject connectedVectorlines = GameObject.FindGameObjectWithTag("Networkview_VectorLines_Connected");
		List <VectorLineDistance> connectedVectorLineList = GetVectorLineList(connection.start, connection.end, connectedVectorlines);
		
		//reset the line back to the original vectorline
		ResetConnectionLine(connection.start, connection.end, GameObject.FindGameObjectWithTag("Networkview_VectorLines"), false);
		// true makes ResetConnectionLine look up the cracked VectorLine list instead of the
		// connected one.
		ResetConnectionLine(connection.start, connection.end, GameObject.FindGameObjectWithTag("Networkview_VectorLines_Cracked"), true);
		
		bool isReverse = false;
		bool disconnect = true;
		bool cracked = false;
		// The slot order is list, reverse, delay, disconnect, cracked, and it is read in that
		// order by DrawImmediateLineDelayed.
		object[] parms = new object[] {connectedVectorLineList, isReverse, delay , disconnect, cracked};
		StartCoroutine("DrawImmediateLineDelayed", parms);
	}
	
	/// <summary>
	/// With disconnect false and cracked true, the cracked layer's segments are drawn to full
	/// length after the delay and marked Connected.
	/// </summary>
	public void ImmediateCrackedLines(string startNodeName, string endNodeName, float delay){
		NetworkViewConnection connection = new NetworkViewConnection();
		connection = connection.GetConnection(startNodeName, endNodeName, networkViewButtons);
		GameObject crackedVectorlines = GameObject.FindGameObjectWithTag("Networkview_VectorLines_Cracked");
		List <VectorLineDistance> crackedVectorLineList = GetVectorLineList(connection.start, connection.end, crackedVectorlines);
		
		bool isReverse = false;
		bool disconnect = false;
		bool cracked = true;
		object[] parms = new object[] {crackedVectorLineList, isReverse, delay , disconnect, cracked};
		StartCoroutine("DrawImmediateLineDelayed", parms);
	}
	
	public void ImmediateConnectLines(string startNodeName, string endNodeName, float delay){
		NetworkViewConnection connection = new NetworkViewConnection();
		connection = connection.GetConnection(startNodeName, endNodeName, networkViewButtons);
		GameObject connectedVectorlines = GameObject.FindGameObjectWithTag("Networkview_VectorLines_Connected");
		List <VectorLineDistance> connectedVectorLineList = GetVectorLineList(connection.start, connection.end, connectedVectorlines);
		
		// The plain layer is reset only when neither node is hackable.
		if(!connection.start.hackable && !connection.end.hackable)
			ResetConnectionLine(connection.start, connection.end, GameObject.FindGameObjectWithTag("Networkview_VectorLines"), false);
		
		bool isReverse = false;
		bool disconnect = false;
		bool cracked = false;
		object[] parms = new object[] {connectedVectorLineList, isReverse, delay , disconnect, cracked};
		StartCoroutine("DrawImmediateLineDelayed", parms);
	}
	
	/// <summary>
	/// completionTime is the time for the whole path. DrawCrackedLine splits it over the segments
	/// in proportion to their lengths.
	/// </summary>
	public void AnimateLines(string startNodeName, string endNodeName, float completionTime, int connectionListIndex){
		NetworkViewConnection connection = new NetworkViewConnection();
		connection = connection.GetConnection(startNodeName, endNodeName, networkViewButtons);
		GameObject crackedVectorlines = GameObject.FindGameObjectWithTag("Networkview_VectorLines_Cracked");
		List <VectorLineDistance> crackedVectorLineList = GetVectorLineList(connection.start, connection.end, crackedVectorlines);
		float totalDistance = GetTotalDistance(crackedVectorLineList);
		float maxDistance = GetMaxDistance(crackedVectorLineList);
		bool isReverse = false;
		// DrawCrackedLine reads slot 0 (segments), slot 2 (time), slot 3 (total distance) and slot
		// 7 (list index), so these positions must not move.
		object[] parms = new object[] {crackedVectorLineList, isReverse, completionTime, totalDistance, connection.start, connection.end, maxDistance, connectionListIndex};
		
		StartCoroutine("DrawCrackedLine", parms);
	}
	
	IEnumerator DrawImmediateLineDelayed(object[] parms){
		List<VectorLineDistance> vectorLineList = (List<VectorLineDistance>) parms[0];
		bool isReverse = (bool) parms[1];
		float delay = (float) parms[2];
		bool disconnect = (bool) parms[3];
		bool cracked = (bool) parms[4];
		yield return new WaitForSeconds(delay);
		// hasInterruption is checked only after the wait, so a request is dropped if an
		// interruption is active when the delay ends.
		if(!hasInterruption){
			List<VectorLine> myLine;
			if(!cracked)
				myLine = GetComponent<NetworkViewLayout>().GetNetworkViewConnectedLine();
			else
				myLine = GetComponent<NetworkViewLayout>().GetNetworkViewCrackedLine();
			
			DrawNetworkViewLine(vectorLineList, isReverse, disconnect, myLine);
		}
		yield return null;
	}
	
	/// <summary>
	/// Each segment GameObject is matched to the VectorLine whose vectorObject is that GameObject.
	/// Its drawEnd becomes lineQuality (15 by default, a full line) or 0, and the value is copied
	/// into SetOriginEnd so that component matches the drawn line.
	/// </summary>
	private void DrawNetworkViewLine(List <VectorLineDistance> vectorLineList, bool isReversed, bool disconnect, List <VectorLine> connectionVectorLine){
		for(int i = 0; i < vectorLineList.Count; i++){
			GameObject line = vectorLineList[i].vectorLine.lineGO;
			
			foreach(VectorLine lineSegment in connectionVectorLine){
				if(lineSegment.vectorObject.gameObject == line){
					// The camera is set before Draw3D, so the line is projected with the layout's
					// current camera.
					VectorLine.SetCamera3D(GetComponent<NetworkViewLayout>().GetCurrentCamera());
					if(!disconnect){
						lineSegment.drawEnd = (int)lineQuality;
						lineSegment.vectorObject.GetComponent<SetOriginEnd>().lineState = SetOriginEnd.LineState.Connected;
					}
					else{
						lineSegment.drawEnd = 0;
						lineSegment.vectorObject.GetComponent<SetOriginEnd>().lineState = SetOriginEnd.LineState.Disconnected;
					}
					line.GetComponent<SetOriginEnd>().drawEnd = lineSegment.drawEnd;
					lineSegment.Draw3D();
				}
			}
		}
	}
	
	/// <summary>
	/// speed is path length per second. For segments of 3 and 1 over 2 seconds, speed is 2, so the
	/// segments take 1.5 s and 0.5 s. They are started in path order, and each waits for the one
	/// before it.
	/// </summary>
	IEnumerator DrawCrackedLine(object[] parms){
		
		Debug.Log("DrawCrackedLine");
		
		List<VectorLineDistance> vectorLineList = (List<VectorLineDistance>) parms[0];
		bool isReverse = (bool) parms[1];
		float completionTime = (float) parms[2];
		float totalDistance = (float) parms[3];
		int connectionListIndex = (int) parms[7];
		float speed = totalDistance / completionTime;
		
		// connectionListIndex must be a valid index into connectingLinesList. Clearing it forgets
		// any segments an earlier animation tracked under that index.
		connectingLinesList[connectionListIndex].Clear();
		
		for(int i = 0; i < vectorLineList.Count; i++){
		
			GameObject lineSegmentGO = vectorLineList[i].vectorLine.lineGO;
			float lineSegmentDistance = vectorLineList[i].distance;
			// Each segment's own reversed flag replaces the value passed in slot 1, because
			// segments in a chain can be stored in different directions.
			isReverse = vectorLineList[i].vectorLine.isLineReversed;
			LineInfo lineInfo = vectorLineList[i].vectorLine;
			float segmentTime = 0;
			
			List<VectorLine> myLine = GetComponent<NetworkViewLayout>().GetNetworkViewCrackedLine();
			
			foreach(VectorLine lineSegment in myLine){
				
				if(lineSegment.vectorObject.gameObject == lineSegmentGO){
					// When interrupted, the segment is not tracked or drawn and segmentTime stays
					// 0, so the loop goes on without waiting.
					if(!hasInterruption){
						VectorLineGameObject lineSegmentInfo = new VectorLineGameObject(lineSegmentGO, lineSegment);
						connectingLinesList[connectionListIndex].Add(lineSegmentInfo);
						// Only a Disconnected segment restarts from 0. Any other segment keeps its
						// drawEnd, and DrawSegment continues from there.
						if(lineSegmentGO.GetComponent<SetOriginEnd>().lineState == SetOriginEnd.LineState.Disconnected){
							lineSegment.drawEnd = 0;
							lineSegmentGO.GetComponent<SetOriginEnd>().drawEnd = lineSegment.drawEnd;
						}
						
						segmentTime = lineSegmentDistance / speed;
						object[] parametres = new object[] {lineSegment, isReverse, segmentTime, lineInfo, lineSegmentGO};
						StartCoroutine ("DrawSegment", parametres);
					}
					
					yield return new WaitForSeconds(segmentTime);	
				}
			}
			
		}
		yield return null;
	}
	/// <summary>
	/// Grows drawEnd by one step every completionTime / lineQuality seconds until it reaches
	/// lineQuality, then marks the segment Cracked. For 1.5 s and quality 15, each step takes 0.1
	/// s.
	/// </summary>
	IEnumerator DrawSegment (object[] parms){
		Debug.Log ("DrawSegment");

		VectorLine 				line = (VectorLine) parms[0];
		bool 					reverseLinePoints = (bool) parms[1];
		float 					completionTime = (float) parms[2];
		GameObject				lineSegmentGO = (GameObject) parms[4];
		bool					reversed = false;
		SetOriginEnd			segmentLineState = lineSegmentGO.GetComponent<SetOriginEnd>();
		
		// points3 is reversed in place so that drawing starts from the other end. The array
		// belongs to the VectorLine, so both exit paths reverse it back. A segment that is already
		// Connecting is not flipped.
		if(segmentLineState.lineState != SetOriginEnd.LineState.Connecting && reverseLinePoints){
			Debug.LogWarning("Reverse points");
			reversed = true;
			System.Array.Reverse(line.points3);
		}

		// Connecting marks the segment as being animated. An interruption resets only segments in
		// this state.
		if(segmentLineState.lineState == SetOriginEnd.LineState.Disconnected)
			segmentLineState.lineState = SetOriginEnd.LineState.Connecting;
		
		// nextTime builds up from the start time, so a late wait shortens the next one instead of
		// adding drift.
		float nextTime = Time.time; 
		while(line.drawEnd < lineQuality)
		{
			if(!hasInterruption){
				if(segmentLineState.lineState != SetOriginEnd.LineState.Connected){
					line.drawEnd++;
					line.Draw3D();
				}
			}
			else{
				// On interruption, every tracked segment in every list that is not already
				// Disconnected goes back to Disconnected with drawEnd 0.
				foreach(List <VectorLineGameObject> list in connectingLinesList)
					foreach(VectorLineGameObject lines in list)
						if(lines.lineGO.GetComponent<SetOriginEnd>().lineState != SetOriginEnd.LineState.Disconnected){
							lines.lineGO.GetComponent<SetOriginEnd>().lineState = SetOriginEnd.LineState.Disconnected;
							lines.line.drawEnd = 0;
						}
				
				if(segmentLineState.lineState == SetOriginEnd.LineState.Connecting){
					segmentLineState.lineState = SetOriginEnd.LineState.Disconnected;
					line.drawEnd = 0;
				}
				
				if(reversed){
					Debug.LogWarning("Back Reverse points");
					System.Array.Reverse(line.points3);
				}
				
				yield break;
			}
			
			nextTime += completionTime / lineQuality;
			yield return new WaitForSeconds(nextTime - Time.time);
			MiscUtils.RegisterWhileLoop(this);
		}
		
		if(reversed)
			System.Array.Reverse(line.points3);
		
		// Cracked is set only when the loop finishes. An interrupted segment returns through yield
		// break and never reaches this line.
		segmentLineState.lineState = SetOriginEnd.LineState.Cracked;
		
		yield return null;
	}
	
	/// <summary>
	/// Collects segments for each ConnectionLineInfo on startNode that leads to endNode. The first
	/// segment runs from startNode to the last connector, then the path walks the connectors
	/// backward. With connectors [A, B, C] the result is start→C, C→B, B→A. connectors must not be
	/// empty.
	/// </summary>
	public static List <VectorLineDistance> GetVectorLineList(NetworkViewIconInfo startNode, NetworkViewIconInfo endNode, GameObject vectorLines){
		List <VectorLineDistance> vectorLineDistances = new List<VectorLineDistance>();
		foreach(ConnectionLineInfo connection in startNode.connectionsLinesInfo){
			if(connection.connectsTo == endNode.gameObject){
				LineInfo vectorLine = FindVectorLine(vectorLines, startNode.gameObject, connection.connectors[connection.connectors.Count-1].gameObject);
				float distance = GetNetworkViewLineDistance(vectorLine.lineGO);
				VectorLineDistance lineSegmentToAdd = new VectorLineDistance(vectorLine, distance);
				vectorLineDistances.Add(lineSegmentToAdd);
				for(int i = connection.connectors.Count-1;i > 0;i--){
					vectorLine = FindVectorLine(vectorLines, connection.connectors[i].gameObject, connection.connectors[i-1].gameObject);
					float nextLineSegmentDistance = GetNetworkViewLineDistance(vectorLine.lineGO);
					VectorLineDistance nextLineSegmentToAdd = new VectorLineDistance(vectorLine, nextLineSegmentDistance);
					vectorLineDistances.Add(nextLineSegmentToAdd);
				}
			}
		}
		return vectorLineDistances;
	}
	
	/// <summary>
	/// Finds the vector line.
	/// </summary>
	/// <returns>
	/// The vector line.
	/// </returns>
	/// <param name='vectorLines'>
	/// Vector lines.
	/// </param>
	/// <param name='startNode'>
	/// Start node.
	/// </param>
	/// <param name='endNode'>
	/// End node.
	/// </param>
	private static LineInfo FindVectorLine(GameObject vectorLines, GameObject startNode, GameObject endNode){
		// GetComponentsInChildren without includeInactive returns components on active objects
		// only. A segment matches in either direction, and reverse is true when it is stored
		// end-to-origin.
		SetOriginEnd [] connectionLines = vectorLines.transform.GetComponentsInChildren<SetOriginEnd>();
		bool reverse = false;
		foreach(SetOriginEnd connectionLine in connectionLines){
			if(startNode == connectionLine.origin && endNode == connectionLine.end){
				reverse = false;
				LineInfo linkInfo = new LineInfo(connectionLine.gameObject, reverse);
				return linkInfo;
			}
			else if(startNode == connectionLine.end && endNode == connectionLine.origin){
				reverse = true;
				LineInfo linkInfo = new LineInfo(connectionLine.gameObject, reverse);
				return linkInfo;
			}
		}
		reverse = false;
		return new LineInfo();
	}
	
	/// <summary>
	/// Resets the connection line.
	/// </summary>
	/// <param name='startNode'>
	/// Start node.
	/// </param>
	/// <param name='endNode'>
	/// End node.
	/// </param>
	/// <param name='vectorLines'>
	/// Vector lines.
	/// </param>
	public void ResetConnectionLine(NetworkViewIconInfo startNode, NetworkViewIconInfo endNode, GameObject vectorLines, bool crackedLine){
		// Every segment on the path is drawn to full length and marked Cracked, whatever state it
		// was in before.
		List <VectorLineDistance> lineList = GetVectorLineList(startNode, endNode, vectorLines);
			
		for(int i = 0; i < lineList.Count; i++){
			GameObject line = lineList[i].vectorLine.lineGO;
			List<VectorLine> myLine;
			if(!crackedLine)
				myLine = GetComponent<NetworkViewLayout>().GetNetworkViewConnectedLine();
			else
				myLine = GetComponent<NetworkViewLayout>().GetNetworkViewCrackedLine();
			
			foreach(VectorLine lineSegment in myLine){
				if(lineSegment.vectorObject.gameObject == line){
					lineSegment.drawEnd = (int)lineQuality;
					lineSegment.Draw3D();
					line.GetComponent<SetOriginEnd>().drawEnd = lineSegment.drawEnd;
					lineSegment.vectorObject.GetComponent<SetOriginEnd>().lineState = SetOriginEnd.LineState.Cracked;
				}
			}
		}
	}
	
	/// <summary>
	/// Gets the network view line distance.
	/// </summary>
	/// <returns>
	/// The network view line distance.
	/// </returns>
	/// <param name='line'>
	/// Line.
	/// </param>
	private static float GetNetworkViewLineDistance(GameObject line){
		// A null line counts as length 0. Otherwise the length is the straight distance between
		// the origin and end positions.
		if(line != null){
			GameObject origin = line.GetComponent<SetOriginEnd>().origin.gameObject;
			GameObject end = line.GetComponent<SetOriginEnd>().end.gameObject;
			
			float distance = Vector3.Distance(origin.transform.position, end.transform.position);
			return distance;
		}
		return 0;
	}
	
	/// <summary>
	/// The distances are computed again from the segment objects. An empty list gives 0.
	/// </summary>
	public static float GetTotalDistance(List <VectorLineDistance> lineList){
		float totalDistance = 0;
		foreach(VectorLineDistance item in lineList){
			totalDistance += GetNetworkViewLineDistance(item.vectorLine.lineGO);
		}
		return totalDistance;
	}
	
	private float GetMaxDistance(List <VectorLineDistance> lineList){
		List <float> lineDistances = new List<float>();
		
		foreach(VectorLineDistance lineInfo in lineList){
			lineDistances.Add(GetNetworkViewLineDistance(lineInfo.vectorLine.lineGO));
		}
		
		// Enumerable.Max throws InvalidOperationException on an empty list, so the path must
		// contain at least one segment.
		float maxDistance = lineDistances.Max();
		return maxDistance;
	}

}
