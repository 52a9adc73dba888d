using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GraphAlgorithms : MonoBehaviour {

	/// <summary>
	/// Traverses the DFS recursive.
	/// </summary>
	/// <param name='startNode'>
	/// Starting node.
	/// </param>
	/// <param name='depthFirstQueue'>
	/// Queue of visited nodes. Sets them as visited and enqueues them here.
	/// </param>
	public static void TraverseDFSRecursive(NetworkViewIconInfo startNode, Queue<NetworkViewIconInfo> depthFirstQueue) {
		
		if (startNode.alarmVisited == false && startNode.isForMovement()  && startNode.IsDisconnected() == false) {
			
			startNode.alarmVisited = true;
			depthFirstQueue.Enqueue(startNode);
			
			foreach(NetworkViewIconInfo currIcon in startNode.connections) {
				TraverseDFSRecursive(currIcon, depthFirstQueue);
			}
		}
	}
	
	/// <summary>
	/// Uses the separate visited flag and also walks through disconnected nodes; it never resets
	/// that flag.
	/// </summary>
	public static void TraverseDFSRecursiveAllLegalNodes(NetworkViewIconInfo startNode, Queue<NetworkViewIconInfo> depthFirstQueue) {
		
		if (startNode.visited == false && startNode.isForMovement()) {
			
			startNode.visited = true;
			depthFirstQueue.Enqueue(startNode);
			
			foreach(NetworkViewIconInfo currIcon in startNode.connections) {
				TraverseDFSRecursiveAllLegalNodes(currIcon, depthFirstQueue);
			}
		}
	}

	/// <summary>
	/// Traverses the DFS recursive restricted for MissionControllers movement. The start node must be referenced along the whole recursion as the
	/// exception node due to remote modems. Basically, if the end node is a remote modem and it is connected to a "hacked" firewall, then it SHOULD be visited,
	/// but we must not go further on.
	/// </summary>
	/// <param name='startingNode'>
	/// The node we started with at the first call of this methohd.
	/// </param>
	/// <param name='startNode'>
	/// Each end node to start from in subsequent calls.
	/// </param>
	/// <param name='depthFirstQueue'>
	/// Queue of nodes that the MC can move to.
	/// </param>
	public static void RestrictedTraverseDFSRecursive(NetworkViewIconInfo startingNode, NetworkViewIconInfo startNode, Queue<NetworkViewIconInfo> depthFirstQueue) {
		// A remote modem node other than the start is added to the queue but not expanded, so
		// movement stops there.
		if (startNode.alarmVisited == false && startNode.isForMovement()  && startNode.IsDisconnected() == false) {
			startNode.alarmVisited = true;
			depthFirstQueue.Enqueue(startNode);
			
			if(startNode.HasRemoteModem == true && startingNode != startNode) {
				return;
			}
			foreach(NetworkViewIconInfo currIcon in startNode.connections) {
				RestrictedTraverseDFSRecursive(startingNode, currIcon, depthFirstQueue);
			}
		}
	}
	
	/// <summary>
	/// Resets alarmVisited only on queued nodes, which are the only ones the traversals marked.
	/// </summary>
	public static void ClearQueue(Queue<NetworkViewIconInfo> depthFirstQueue) {
		foreach(NetworkViewIconInfo node in depthFirstQueue) {
			node.alarmVisited = false;
		}
		depthFirstQueue.Clear();
	}
	
	/// <summary>
	/// Returns the path with source on top and target at the bottom, following previous links back
	/// from target.
	/// </summary>
	public static Stack<NetworkViewIconInfo> ShortestPathDijkstra(NetworkViewIconInfo source, NetworkViewIconInfo target ) {
		
		// Every node starts at infinity and unvisited; only the source is 0, so it is extracted
		// first.
		FindNetworkViewHelper.SetAllDistanceTo(float.PositiveInfinity);
		FindNetworkViewHelper.ResetShortestPathVisitedNodes();
		source.distance = 0;

		NVIconList listOfNodes = new NVIconList();
		var networkViewLayout = FindNetworkViewHelper.GetNetworkviewLayout();
		listOfNodes.AddRange(networkViewLayout.GetNetworkViewButtonsList() );
		
		// Scans all nodes for the minimum each round, giving O(n squared) for n nodes.
		while(listOfNodes.Count != 0 ) {
			
			NetworkViewIconInfo min = ExtractSmallest(listOfNodes);
			
			// no need to go further because we already visited our end node.
			if(min == target ) {
				break;
			}
			
			List<NetworkViewIconInfo> coll = min.connections;
			min.shortestPathVisited = true;
			for(int i = 0, max = coll.Count ; i < max ; ++i ) {
				NetworkViewIconInfo node = coll.ElementAt(i);
				
				float currDistance = Distance(min, node) + min.distance;
				// Visited nodes already have their final distance, so they are never relaxed
				// again.
				if(currDistance < node.distance && !node.shortestPathVisited) {
					node.distance = currDistance;
					node.previous = min;
				}
			}
		}
		
		NetworkViewIconInfo indexNode = target;
		Stack<NetworkViewIconInfo> path = new Stack<NetworkViewIconInfo>();
		path.Push(target);
		// Relies on previous links from this run; a target never reached has no previous, so the
		// path holds only the target.
		while(indexNode.previous != null) {
			indexNode = indexNode.previous;
			path.Push(indexNode);
		}
		return path;
	}
	
	
	/// <summary>
	/// Hop count where entering a Connector or Firewall costs 0 and any other node 1; e.g. source,
	/// firewall, server gives distance 1. Results are left in node.distance and previous.
	/// </summary>
	public static void ShortestPathDijkstra_RadiusSearch(NetworkViewIconInfo source, NetworkViewIconInfo target ) {
		
		FindNetworkViewHelper.SetAllDistanceTo(float.PositiveInfinity);
		FindNetworkViewHelper.ResetShortestPathVisitedNodes();
		source.distance = 0;

		NVIconList listOfNodes = new NVIconList();
		var networkViewLayout = FindNetworkViewHelper.GetNetworkviewLayout();
		listOfNodes.AddRange(networkViewLayout.GetNetworkViewButtonsList() );
		
		while(listOfNodes.Count != 0 ) {
			
			NetworkViewIconInfo min = ExtractSmallest(listOfNodes);
			
			// no need to go further because we already visited our end node.
			if(min == target ) {
				break;
			}
			
			List<NetworkViewIconInfo> coll = min.connections;
			min.shortestPathVisited = true;
			for(int i = 0, max = coll.Count ; i < max ; ++i ) {
				NetworkViewIconInfo node = coll.ElementAt(i);
				
				int val = (node.type == NetWorkViewTypeIcons.Connector || node.type == NetWorkViewTypeIcons.Firewall ) ? 0 : 1;
			
				float currDistance = val + min.distance;
				if(currDistance < node.distance && !node.shortestPathVisited) {
					node.distance = currDistance;
					node.previous = min;
				}
			}
		}
	}
	
	private static NetworkViewIconInfo ExtractSmallest(NVIconList q) {
		NetworkViewIconInfo min = q.MinDistance();
		q.Remove(min);
		return min;
	}
	
	/// <summary>
	/// First throws if source has no line info entry whose connectsTo is target's object.
	/// </summary>
	private static float Distance(NetworkViewIconInfo source, NetworkViewIconInfo target) {
		var ret = source.connectionsLinesInfo.Where(dist => dist.connectsTo == target.gameObject).Select(dist => dist.lineDistance).First();
		return ret;
	}
}
