/*
 * Picks which kind of line animation fits a pair of nodes and starts it on a
 * ConnectionLinesAnimation. GetAnimationLineType tests the node states in a fixed order, and the
 * first branch that matches sets the result. The Process methods pass node ids through to the
 * animation component. The cracked and disconnect variants swap start and end before passing them.
 */
using UnityEngine;

public static class ConnectionLinesBehaviour{
	
	/// <summary>
	/// Processes the animated lines.
	/// </summary>
	/// <param name='connectionLineAnimation'>
	/// Connection line animation.
	/// </param>
	/// <param name='startNode'>
	/// Start node.
	/// </param>
	/// <param name='endNode'>
	/// End node.
	/// </param>
	/// <param name='delay'>
	/// Delay.
	/// </param>
	public static void ProcessAnimatedLines(ConnectionLinesAnimation connectionLineAnimation, NetworkViewIconInfo startNode, NetworkViewIconInfo endNode, float delay, int connectListIndex){
		// A negative index means there is no slot in connectingLinesList, so nothing is animated.
		// delay is passed on as the completion time.
		if(connectListIndex >= 0){
			connectionLineAnimation.AnimateLines(startNode.id, endNode.id, delay, connectListIndex);
		}
	}
	
	public static void ProcessImmediateLines(ConnectionLinesAnimation connectionLineAnimation, NetworkViewIconInfo startNode, NetworkViewIconInfo endNode, float delay){
		connectionLineAnimation.ImmediateConnectLines(startNode.id, endNode.id, delay);
	}
	
	
	public static void ProcessImmediateCrackedLines(ConnectionLinesAnimation connectionLineAnimation, NetworkViewIconInfo startNode, NetworkViewIconInfo endNode, float delay){
		// End and start are passed in swapped order.
		connectionLineAnimation.ImmediateCrackedLines(endNode.id, startNode.id, delay);
	}
	
	public static void ProcessImmediateDisconnectLines(ConnectionLinesAnimation connectionLineAnimation, NetworkViewIconInfo startNode, NetworkViewIconInfo endNode, float delay){
		connectionLineAnimation.ImmediateDisconnectionLines(endNode.id, startNode.id, delay);
	}
	
	/// <summary>
	/// The branches are tested from top to bottom, so their order decides the result. If both nodes
	/// are connected and connectable, the result is Animated. If no state branch matches, two
	/// hackable nodes give ImmediateConnect, and any other pair gives ImmediateDisconnect.
	/// </summary>
	public static AnimationLines GetAnimationLineType(NetworkViewIconInfo startNode, NetworkViewIconInfo endNode){
		
		AnimationLines animationLine = AnimationLines.Null;
		
		if(startNode.isConnected() && endNode.isConnected() && startNode.isConnectable() && endNode.isConnectable()){
			animationLine = AnimationLines.Animated;
		}
		else if(startNode.isHacked() && endNode.IsDisconnected() && ((startNode.isHighSecuritySystem() || startNode.type == NetWorkViewTypeIcons.RemoteModem) && endNode.HackableViaOther() && !endNode.isConnectable())){
			animationLine = AnimationLines.Animated;
		}
		else if(startNode.isHacked() && endNode.isHacked() && startNode.isHackable() && !endNode.isHighSecuritySystem()){
			animationLine = AnimationLines.AnimatedInverted;
		}
		else if(startNode.isHacked() && endNode.isHacked() && !startNode.isHighSecuritySystem() && endNode.isHighSecuritySystem()){
			animationLine = AnimationLines.AnimatedInverted;
		}
		else if(startNode.isHacked() && endNode.isHacked() && endNode.isHighSecuritySystem() && !startNode.isHighSecuritySystem()){
			animationLine = AnimationLines.AnimatedInverted;
		}
		else if(startNode.isHacked() && endNode.isConnected() && startNode.isHackable() && endNode.isConnectable()){
			animationLine = AnimationLines.AnimatedInverted;
		}
		else if(startNode.isConnected() && endNode.isHacked() && (!startNode.isHackable() || !endNode.isHackable()) && !endNode.HackableViaOther()){
			animationLine = AnimationLines.AnimatedInverted;
		}
		else if(startNode.isHacked() && endNode.isHacked() && startNode.isHighSecuritySystem() && endNode.isHighSecuritySystem()){
			animationLine = AnimationLines.AnimatedInverted;
		}
		else if(startNode.hackable && endNode.hackable){
			animationLine = AnimationLines.ImmediateConnect;
		}
		else{
			animationLine = AnimationLines.ImmediateDisconnect;
		}
		
		return animationLine;
	}
}
