/*
 * Plain data for a spot to take cover at: position, wall normal, high or low cover, side, and
 * isCoverPoint, false unless set.
 */
using UnityEngine;

public class CoverLocation {

	public Vector3 position;
	public Vector3 normal;
	public bool highCover;
	public LeftRight leftRight;
	public bool isCoverPoint;

	public CoverLocation(Vector3 position, Vector3 normal, bool highCover, LeftRight leftRight, bool isCoverPoint = false) {
		this.position = position;
		this.normal = normal;
		this.highCover = highCover;
		this.leftRight = leftRight;
		this.isCoverPoint = isCoverPoint;
	}
}
