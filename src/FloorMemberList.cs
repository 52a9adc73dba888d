/*
 * Serializable group of floor members for one floor number, with a flattened list of all their
 * markers.
 */
using System;
using System.Linq;

[Serializable]
public class FloorMemberList
{
	public int				FloorNumber;
	public FloorMember[]	Members = new FloorMember[] {};
	
	private UnityEngine.GameObject[]	_markers;
	public UnityEngine.GameObject[]		Markers { 
											get { 
												// Built once on first read, so later changes to
												// Members or their markers are not picked up.
												if (_markers == null) {
													_markers = Members.SelectMany (m => m.Markers).ToArray ();
												}
												return _markers;
											} 
										}
}
