/*
 * Marks a public SaveData field to be saved under a fixed key, with an optional value used when
 * reading that key fails.
 */
using UnityEngine;
using System;


	[AttributeUsage(AttributeTargets.Field)]
	public class SaveSerializedValue : System.Attribute
	{
		public readonly string name;

		// This value will be used when a value is not found in a save
		public readonly object fallbackValue;

		public SaveSerializedValue(string name, object fallbackValue = null)
		{
			this.name = name;
			this.fallbackValue = fallbackValue;
		}
	}
