/*
 * Base for save payloads that serializes through ISerializable by reflection, keyed by attribute
 * names rather than field names. Both directions list the public fields of the runtime type, keep
 * those with a SaveSerializedValue attribute, and use its name as the key. A field that fails to
 * read or write is logged and skipped instead of aborting the whole save or load.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.Reflection;
using System.Linq;


	[Serializable]
	public class SaveData : ISerializable
	{
		/// <summary>
		/// Set from the running game's version when a save is built. On load the stored value
		/// overwrites it, so it reflects the version that wrote the file, or null if the key is
		/// absent.
		/// </summary>
		[SaveSerializedValue("gameVersion", null)] public string gameVersion = GameInfo.GameVersion.ToString();        // keep track of at which game version has the data been created

		public SaveData()
		{ }

		// deserialize
		public SaveData(SerializationInfo info, StreamingContext ctxt)
		{
			// GetFields() without binding flags returns public fields only, so non-public fields
			// are never saved even with the attribute.
			FieldInfo[] members = GetType().GetFields();

			for (int i = 0; i < members.Length; i++)
			{
				// find the SaveSerializedValue attribute
				var attrs = members[i].GetCustomAttributes(true);

				// get the SaveSerializedValue attribute
				var saveSerializedValueAttribute = attrs.Where(row => row.GetType() == typeof(SaveSerializedValue)).FirstOrDefault();

				if (saveSerializedValueAttribute == null)
					continue;

				SaveSerializedValue saveSerializedValue = (SaveSerializedValue)saveSerializedValueAttribute;

				object serializationValue = null;

				// set the field's value from the serialized object
				try
				{
					// Throws when the key is missing or the stored value can't be converted. The
					// fallback then applies; with no fallback, null is assigned.
					serializationValue = info.GetValue(saveSerializedValue.name, members[i].FieldType);
				}
				catch (Exception)
				{
					// apply default if needed
					if (saveSerializedValue.fallbackValue != null)
					{
						serializationValue = saveSerializedValue.fallbackValue;
					}
				}

				try
				{
					members[i].SetValue(this, serializationValue);
				}
				catch (Exception e)
				{
					string fatalExceptionMessage = "Problem saving the value " + saveSerializedValue.name + " into the " + members[i].Name + " variable to the save file; " + e;
					Debug.LogWarning(fatalExceptionMessage);
					ProdLog.Log(fatalExceptionMessage);
				}
			}
		}

		// serialize
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			FieldInfo[] members = GetType().GetFields();

			for (int i = 0; i < members.Length; i++)
			{
				// find the SaveSerializedValue attribute
				var attrs = members[i].GetCustomAttributes(true);

				// get the SaveSerializedValue attribute
				object saveSerializedValueAttribute = null;


				foreach (var row in attrs)
				{
					if (row.GetType() == typeof(SaveSerializedValue))
					saveSerializedValueAttribute = row;
				}



				if (saveSerializedValueAttribute == null)
					continue;

				SaveSerializedValue saveSerializedValue = (SaveSerializedValue)saveSerializedValueAttribute;

				object fieldValue = null;

				try
				{
					fieldValue = members[i].GetValue(this);
				}
				catch (Exception e)
				{
					string exceptionMessage = "Problem getting the value: " + saveSerializedValue.name + " from the serialized object; " + e;
					Debug.LogWarning(exceptionMessage);
					ProdLog.Log(exceptionMessage);
				}

				try
				{
					info.AddValue(saveSerializedValue.name, fieldValue);
				}
				catch (Exception e)
				{
					string exceptionMessage = "Problem adding the value " + saveSerializedValue.name + " into the " + members[i].Name + " variable to the serialized object; " + e;
					Debug.LogWarning(exceptionMessage);
					ProdLog.Log(exceptionMessage);
				}
			}
		}
	}
