/*
 * Weighted entry for random spawning. Equality compares only the GameObject, which lets lists
 * detect a second entry for the same object.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomObjectInstance : IEquatable<RandomObjectInstance>
{
	public GameObject objs;
	[Range(0.0f, 100.0f)]
	public float probability;
	public float cdf; //cummulative density function
	public bool endOfSet = false;
	public bool canChange = true;

	public RandomObjectInstance(GameObject obj, float prop, bool isEndOfSet)
	{
		objs = obj;
		probability = prop;
		endOfSet = isEndOfSet;
		canChange = true;
	}

	public bool Equals(RandomObjectInstance other)
	{
		return objs == other.objs;
	}
}
