/*
 * Builds lists of people, locations and groups from one XML text asset. Each getter parses the
 * asset again and finds the first root child named Network whose tag attribute is "Network: KBE
 * Database". It then turns each child element of the matching kind into a struct. Every field
 * except the entity's own guid is looked up in LocalizationKBE_Backend's Localized_Data by the
 * guid attribute of a named child element, so the structs hold localized text rather than raw XML.
 * The static instance is set in Awake, and the localization tables must already hold every
 * referenced key before any getter runs.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class KBE_BackendParser : MonoBehaviour 
{
	/// <summary>
	/// XML source, read again on every getter call; its text must have a root element, whose
	/// children are scanned for the Network node.
	/// </summary>
	public TextAsset Kbe_Xml;
	/// <summary>
	/// Set in Awake to the instance that woke last; callers reach the parser only through it.
	/// </summary>
	public static KBE_BackendParser instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Returns one DB_Person per tagged Person element in the Network node, in document order; the
	/// result is empty when the node is absent or has no children.
	/// </summary>
	public List<DB_Person> GetPeopleDBInformation() 
	{
		// Switches the language to English only when LocalizationConversation holds no entries;
		// the lookups below read LocalizationKBE_Backend's table.
		if(LocalizationConversation.instance.Localized_Data.Count == 0) {
			LocalizationManager.instance.ToggleLanguage(GameLanguage.English);
		}

		List<DB_Person> peopleDB = new List<DB_Person>();
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(Kbe_Xml.text);	
		XmlNodeList nodeList = xmlDoc.DocumentElement.ChildNodes;
		XmlNodeList networkNodeList = null;
		foreach (XmlNode TagNode in nodeList)
		{
			// The name test runs first, so only Network children need a tag attribute, and its
			// Value is read without a null check. The break keeps the first match, so later
			// Network nodes with the same tag are ignored.
			if(TagNode.Name == "Network" && TagNode.Attributes["tag"].Value == "Network: KBE Database")
			{
				networkNodeList = TagNode.ChildNodes;
				break;
			}
		}

		// An absent or childless Network node logs an error and yields an empty list instead of
		// throwing.
		if(networkNodeList != null && networkNodeList.Count > 0) 
		{
			foreach (XmlNode PersonNode in networkNodeList)
			{
				// Nodes of other kinds are skipped, as are Person nodes without a tag attribute;
				// the tag's value itself is never read.
				if(PersonNode.Name == "Person" && PersonNode.Attributes["tag"] != null) 
				{
					// Each named child must exist and carry a guid whose key is in the table. A
					// missing child makes the XmlNode indexer return null and throws
					// NullReferenceException; a missing key throws KeyNotFoundException. Either
					// one aborts the whole list. Title fills title_profession, and Birth and Death
					// fill the date fields.
					DB_Person aPerson = new DB_Person(PersonNode.Attributes["guid"].Value, 
					                                  LocalizationKBE_Backend.instance.Localized_Data[PersonNode["PersonName"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[PersonNode["KnownAliases"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[PersonNode["Title"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[PersonNode["Birth"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[PersonNode["Death"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[PersonNode["Citizenship"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[PersonNode["Affiliations"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[PersonNode["Profile1"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[PersonNode["Profile2"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[PersonNode["Profile3"].Attributes["guid"].Value]);	
					peopleDB.Add(aPerson);
				}
			}
		}
		else 
		{
			Debug.LogError("There is an error retrieving data");
		}
		return peopleDB;
	}

	/// <summary>
	/// Same search as GetPeopleDBInformation for tagged Location elements, but without the language
	/// check; Owner fills owner_leader.
	/// </summary>
	public List<DB_Location> GetLocationDBInformation() 
	{
		List<DB_Location> locationDB = new List<DB_Location>();
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(Kbe_Xml.text);	
		XmlNodeList nodeList = xmlDoc.DocumentElement.ChildNodes;
		XmlNodeList networkNodeList = null;
		foreach (XmlNode TagNode in nodeList)
		{
			if(TagNode.Name == "Network" && TagNode.Attributes["tag"].Value == "Network: KBE Database")
			{
				networkNodeList = TagNode.ChildNodes;
				break;
			}
		}

		if(networkNodeList != null && networkNodeList.Count > 0) 
		{
			foreach (XmlNode LocationNode in networkNodeList)
			{
				if(LocationNode.Name == "Location" && LocationNode.Attributes["tag"] != null) 
				{
					DB_Location aLocation = new DB_Location(LocationNode.Attributes["guid"].Value, 
					                                   LocalizationKBE_Backend.instance.Localized_Data[LocationNode["LocationName"].Attributes["guid"].Value],
					                                   LocalizationKBE_Backend.instance.Localized_Data[LocationNode["Coordinates"].Attributes["guid"].Value],
					                                   LocalizationKBE_Backend.instance.Localized_Data[LocationNode["Owner"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[LocationNode["Profile1"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[LocationNode["Profile2"].Attributes["guid"].Value],
					                                  LocalizationKBE_Backend.instance.Localized_Data[LocationNode["Profile3"].Attributes["guid"].Value]);	
					locationDB.Add(aLocation);
				}
			}
		}
		else 
		{
			Debug.LogError("There is an error retrieving data");
		}
		return locationDB;
	}

	/// <summary>
	/// Same search for tagged Group elements with ten values. Purpose fills purpose_products, and
	/// Location holds localized text, not a DB_Location.
	/// </summary>
	public List<DB_Group> GetGroupDBInformation() 
	{
		List<DB_Group> groupDB = new List<DB_Group>();
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(Kbe_Xml.text);	
		XmlNodeList nodeList = xmlDoc.DocumentElement.ChildNodes;
		XmlNodeList networkNodeList = null;
		foreach (XmlNode TagNode in nodeList)
		{
			if(TagNode.Name == "Network" && TagNode.Attributes["tag"].Value == "Network: KBE Database")
			{
				networkNodeList = TagNode.ChildNodes;
				break;
			}
		}

		if(networkNodeList != null && networkNodeList.Count > 0) 
		{
			foreach (XmlNode GroupNode in networkNodeList)
			{
				if(GroupNode.Name == "Group" && GroupNode.Attributes["tag"] != null) 
				{
					DB_Group aGroup = new DB_Group(GroupNode.Attributes["guid"].Value, 
					                                   LocalizationKBE_Backend.instance.Localized_Data[GroupNode["GroupName"].Attributes["guid"].Value],
					                                   LocalizationKBE_Backend.instance.Localized_Data[GroupNode["Leader"].Attributes["guid"].Value],
					                                   LocalizationKBE_Backend.instance.Localized_Data[GroupNode["EstimatedSize"].Attributes["guid"].Value],
					                                   LocalizationKBE_Backend.instance.Localized_Data[GroupNode["KeyPeople"].Attributes["guid"].Value],
					                                   LocalizationKBE_Backend.instance.Localized_Data[GroupNode["Location"].Attributes["guid"].Value],
					                                   LocalizationKBE_Backend.instance.Localized_Data[GroupNode["Purpose"].Attributes["guid"].Value],
					                                   LocalizationKBE_Backend.instance.Localized_Data[GroupNode["Profile1"].Attributes["guid"].Value],
					                                   LocalizationKBE_Backend.instance.Localized_Data[GroupNode["Profile2"].Attributes["guid"].Value],
					                                   LocalizationKBE_Backend.instance.Localized_Data[GroupNode["Profile3"].Attributes["guid"].Value]);	
					groupDB.Add(aGroup);
				}
			}
		}
		else 
		{
			Debug.LogError("There is an error retrieving data");
		}
		return groupDB;
	}
}

/// <summary>
/// Holds one person's localized text fields. Because it is a struct, an element read from the
/// returned list is a copy, so any change must be written back to the list.
/// </summary>
public struct DB_Person
{
	public string guid;
	public string name;
	public string knownAliases;
	public string title_profession;
	public string dateofBirth;
	public string dateofDeath;
	public string citizenship;
	public string affiliations;
	public string profile1;
	public string profile2;
	public string profile3;

	public DB_Person(string guid, string name, string knownAliases, string title_profession, string dateofBirth,string dateofDeath, string citizenship, string affiliations, string profile1, string profile2, string profile3) {
		this.guid = guid;
		this.name = name;
		this.knownAliases = knownAliases;
		this.title_profession = title_profession;
		this.dateofBirth = dateofBirth;
		this.dateofDeath = dateofDeath;
		this.citizenship = citizenship;
		this.affiliations = affiliations;
		this.profile1 = profile1;
		this.profile2 = profile2;
		this.profile3 = profile3;
	}
}

/// <summary>
/// Holds one group's localized text fields, filled in constructor order by GetGroupDBInformation.
/// </summary>
public struct DB_Group
{
	public string guid;
	public string name;
	public string leader;
	public string estimatedSize;
	public string keyPeople;
	public string location;
	public string purpose_products;
	public string profile1;
	public string profile2;
	public string profile3;
	
	public DB_Group(string guid, string name, string leader, string estimatedSize, string keyPeople, string location, string purpose_products, string profile1, string profile2, string profile3) {
		this.guid = guid;
		this.name = name;
		this.leader = leader;
		this.estimatedSize = estimatedSize;
		this.keyPeople = keyPeople;
		this.location = location;
		this.purpose_products = purpose_products;
		this.profile1 = profile1;
		this.profile2 = profile2;
		this.profile3 = profile3;
	}
}

/// <summary>
/// Holds one location's localized text fields; coordinates is text from the table, not parsed
/// numbers.
/// </summary>
public struct DB_Location
{
	public string guid;
	public string name;
	public string coordinates;
	public string owner_leader;
	public string profile1;
	public string profile2;
	public string profile3;
	
	public DB_Location(string guid, string name, string coordinates, string owner_leader, string profile1, string profile2, string profile3) {
		this.guid = guid;
		this.name = name;
		this.coordinates = coordinates;
		this.owner_leader = owner_leader;
		this.profile1 = profile1;
		this.profile2 = profile2;
		this.profile3 = profile3;
	}
}
