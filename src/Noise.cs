/*
 * Describes a noise event at a position with a range and a type, optionally tied to the character
 * that made it.
 */
using System;
using UnityEngine;

public class Noise
{
	public GameObject character;

	public Vector3 position;

	public float range;

	public NoiseType noiseType;

	public Noise(Vector3 position, GameObject character, float range, NoiseType noiseType)
	{
		// A null character is allowed. A non-null one must carry the AI, Player or PlayerTester
		// tag, or construction throws.
		if (character != null && !character.CompareTag("AI") && !character.CompareTag("Player") && !character.CompareTag("PlayerTester"))
		{
			throw new Exception("Character must be the player or an AI. " + character.name + " is not valid.");
		}
		this.position = position;
		this.character = character;
		this.range = range;
		this.noiseType = noiseType;
	}
}
