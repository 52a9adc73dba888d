/*
 * Disconnects one network view node and then re-evaluates the whole visible graph. Device
 * neighbours are reset, each node's hackable flag is recomputed from its connections, disconnected
 * lines are reset and animated lines are redrawn. Start caches the node list and the line
 * animator, so Disconnect must not run before Start. The helper sweeps read the node from the
 * button field rather than from a parameter.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConnectionController : MonoBehaviour {

	private NetworkViewIconInfo button;

	private List<NetworkViewIconInfo> nodeList;
	
	private ConnectionLinesAnimation conAnimation;

	private void Start() {

		nodeList = FindNetworkViewHelper.GetNetworkviewLayout().GetVisibleNetworkViewButtonsList();
		conAnimation = FindNetworkViewHelper.GetConnectionAnimation();
	}

	/// <summary>
	/// The node is switched to disconnected and unhacked before the sweeps, so they see its new
	/// state. Its own sprite is refreshed last.
	/// </summary>
	public void Disconnect(NetworkViewIconInfo buttonInfo, bool batchDisconnection) {

		button = buttonInfo;

		buttonInfo.SwitchToDisconnected();

		buttonInfo.SwitchToUnhacked();

		UpdateHackableViaOthersState();

		UpdateNetworkViewNodeState();
		
		UpdateConnectionLinesState();
		
		UpdateCrackedLinesState();

		buttonInfo.UpdateIconSprite(buttonInfo);
	}

	public void ResetPassword(NetworkViewIconInfo node) {
		
		FindNetworkViewHelper.GetNetworkviewLayout().GetComponent<PasswordGeneration>().GenerateNewPassword(node);
	}

	private void UpdateHackableViaOthersState() {

		for (int i=0; i < button.connections.Count; i++) {

			// if the object is a device
			// reset it
			if (button.connections[i].isDevice()) {
								
				button.connections[i].SwitchToDisconnected();
				
				// Only device neighbours are made unhackable here; the node-state sweep
				// re-evaluates the other nodes.
				button.connections[i].hackable = false;
				
				button.connections[i].UpdateIconSprite(button.connections[i]);
			}
		}
	}
		
	private void UpdateNetworkViewNodeState() {
		
		for (int j=0; j < nodeList.Count; j++) {
			
			NetworkViewIconInfo jayListItem = nodeList[j];

			int hackedConnectionCount = 0;

			for (int k=0; k < jayListItem.connections.Count; k++) {

				NetworkViewIconInfo connection = jayListItem.connections[k];
				
				bool hackableToReevaluate = true;

				// SetConnectionState returns false for a connection that counts as hacked; each
				// connection's sprite is refreshed as it is checked.
				hackableToReevaluate = jayListItem.SetConnectionState(connection);

				connection.UpdateIconSprite(connection);
			
				if (hackableToReevaluate == false) {
					hackedConnectionCount ++;
				}
			}


			// A node becomes unhackable only if it has connections and every one returned false.
			// With 3 connections and 3 false it is unhackable; with 2 false it stays hackable;
			// with no connections it is hackable.
			if (jayListItem.connections.Count > 0 && hackedConnectionCount == jayListItem.connections.Count) {
				jayListItem.hackable = false;
			} else  {
				jayListItem.hackable = true;
			}

			
			jayListItem.UpdateIconSprite(jayListItem);
		}
	}//UpdateNetworkViewNodeState

	private void UpdateConnectionLinesState() {

		for (int a=0; a < nodeList.Count; a++) {
			
			NetworkViewIconInfo currentNode = nodeList[a];
			
			for (int b=0; b < currentNode.connections.Count; b++) {
				
				NetworkViewIconInfo connection = currentNode.connections[b];
				if (currentNode != connection) {
					
					AnimationLines lineType = ConnectionLinesBehaviour.GetAnimationLineType(currentNode, connection);
					// Only pairs whose line type reads as disconnected are hidden with 0 progress
					// and reset under the object tagged Networkview_VectorLines_Cracked.
					if (lineType == AnimationLines.Disconnected || lineType == AnimationLines.ImmediateDisconnect) {
						
						currentNode.ShowLines(currentNode, connection, 0.0f, 0);	
						
						conAnimation.ResetConnectionLine(currentNode, connection, GameObject.FindGameObjectWithTag("Networkview_VectorLines_Cracked"), true);
					}
				}
			}
		}
	}
	
	private void UpdateCrackedLinesState() {
		
		for (int a=0; a < nodeList.Count; a++) {
			
			NetworkViewIconInfo currentNode = nodeList[a];
			
			for (int b=0; b < currentNode.connections.Count; b++) {
				
				NetworkViewIconInfo connection = currentNode.connections[b];
				if (currentNode != connection) {
					
					AnimationLines lineType = ConnectionLinesBehaviour.GetAnimationLineType(currentNode, connection);
					if (lineType == AnimationLines.AnimatedInverted || lineType == AnimationLines.Animated) {

						// Animated pairs are drawn with -1 as the third argument, where
						// disconnected lines get 0.
						currentNode.ShowLines(currentNode, connection, -1.0f, 0);	

					}
					
				}
			}
		}
	}

}
