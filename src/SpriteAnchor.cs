/*
 * Holds one widget's saved left, right, top and bottom anchor offsets.
 */
using UnityEngine;

public class SpriteAnchor 
{
	public int left;
	public int right;
	public int top;
	public int down;
	
	public SpriteAnchor()
	{
		left = 0;
		right = 0;
		top = 0;
		down = 0;
	}
}
