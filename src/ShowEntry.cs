/*
 * Drives the database screen. Start creates an unlit picture material and finds the GroupInfo,
 * PersonInfo and LocationInfo panels. It then takes the people, group and location lists from
 * KBE_BackendParser, builds one button per entry under the tagged Locations, Groups and People
 * parents, and shows the first person. Each button's SetIndex holds its list index and entry type,
 * so a click calls LoadEntry. LoadEntry shows the one matching panel and fills its labels from
 * that list. An entry's position in its list is the idx its button sends back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class ShowEntry : MonoBehaviour 
{
	/// <summary>
	/// Pairs an entry's field values with its type.
	/// </summary>
	public struct DatabaseEntryInfo
	{
		public Dictionary<string, string> entryValues;
		public DbEntryTypes dbGroupType;
	}

	#region Public Variables
	
	//Texture
	public DbEntryTypes type;
	//Person
	public UILabel lbl_personName;
	public UILabel lbl_personTitle;
	public UILabel lbl_personBirthday;
	public UILabel lbl_personDeath;
	public UILabel lbl_personKnownAliases;
	public UILabel lbl_personCitizenship;
	public UILabel lbl_personAffiliations;
	public UILabel lbl_paragraphValue;
	public UITexture texValue;
	
	//Group
	public UILabel lbl_groupName;
	public UILabel lbl_groupLocation;
	public UILabel lbl_groupLeader;
	public UILabel lbl_groupKeyPeople;
	public UILabel lbl_groupEstimatedSize;
	public UILabel lbl_groupPurpose;
	
	//Location
	public UILabel lbl_locationName;
	public UILabel lbl_locationCoordinates;
	public UILabel lbl_locationOwner;
	
	public Vector3 locationButtonPos;
	public Vector3 groupsButtonPos;
	public Vector3 peopleButtonPos;
	public Vector3 buttonOffset;
	public GameObject buttonPrefab;
	public Vector3 textScale = new Vector3(17,17,1);
	public DatabaseEntryInfo dbEntryInfo;
	public TextAsset EntriesXmlFile;

	/// <summary>
	/// Filled in Start from KBE_BackendParser; each item's index is the idx its button passes to
	/// LoadEntry.
	/// </summary>
	public List<DB_Person> peopleEntries;
	public List<DB_Location> locationEntries;
	public List<DB_Group> groupEntries;
	 #endregion

	#region Private Variables
	Dictionary<string,string> obj;
	/// <summary>
	/// Resources folder prefix for database pictures.
	/// </summary>
	private string databasePicturePath = "Textures/DatabasePictures/";
	public string birthdayText;
	public string deceasedText;
	public string title_profesionText;
	public string knownAliasesText; 
	public string affiliationsValueText;
	public string citizenText;
	
	public Texture2D tex;
	public Material mat;
	
	XmlDocument xmlDoc;
	XmlNode xmlNode;
	
	/// <summary>
	/// Left at its default of 0, so Start shows the first person.
	/// </summary>
	int index;
	
	GameObject groupInfoGO;
	GameObject personInfoGO;
	GameObject locationInfoGO;
	#endregion

	#region Start
	public void Start()
	{
		// Shader.Find needs Unlit/Texture to be available in the build. The material is created
		// once and reused for every entry's picture.
		mat = new Material(Shader.Find("Unlit/Texture"));
		mat.name = "PictureID";

		// GameObject.Find returns only active objects, so the three panels must be active when
		// Start runs; LoadEntry toggles them afterwards.
		groupInfoGO = GameObject.Find("GroupInfo");
		personInfoGO = GameObject.Find("PersonInfo");
		locationInfoGO = GameObject.Find("LocationInfo");

		peopleEntries = new List<DB_Person>();
		groupEntries = new List<DB_Group>();
		locationEntries = new List<DB_Location>();
		//Parses the Database xml file.
		GetParsedInformation();
		//Load database entry club entry.
		SetDbGroups();
		// Load the first entry
		LoadEntry(index, DbEntryTypes.People);
		
	}
	#endregion

	#region Get information from xml.
	private void GetParsedInformation()
	{
		// The parser's instance must exist before this Start runs. These lists replace the empty
		// ones created in Start.
		peopleEntries = KBE_BackendParser.instance.GetPeopleDBInformation();
		groupEntries = KBE_BackendParser.instance.GetGroupDBInformation();
		locationEntries = KBE_BackendParser.instance.GetLocationDBInformation();
	}
	#endregion

	#region Load Entry
	/// <summary>
	/// idx must be valid for the list of the given type, or the list indexer throws
	/// ArgumentOutOfRangeException. All panels are hidden first, so only one type's panel stays
	/// visible. A type outside the three cases leaves all of them hidden but still sets the
	/// texture.
	/// </summary>
	public void LoadEntry(int idx, DbEntryTypes type)
	{
		// Set the whole menus as disabled.
		groupInfoGO.SetActive(false);
		locationInfoGO.SetActive(false);
		personInfoGO.SetActive(false);

		// Enable the right piece of menu depending on the database type.
		switch (type)
		{
			case DbEntryTypes.People:
				personInfoGO.SetActive(true);
				lbl_personName.text = peopleEntries[idx].name;
				lbl_personTitle.text = title_profesionText + peopleEntries[idx].title_profession;
				lbl_personBirthday.text = birthdayText + peopleEntries[idx].dateofBirth;
				// A date of death of "//" is shown as deceasedText followed by a dash; any other
				// value is shown as stored.
				if(peopleEntries[idx].dateofDeath == "//")
				{
					lbl_personDeath.text = deceasedText + "-";
				}
				else
				{
					lbl_personDeath.text = deceasedText + peopleEntries[idx].dateofDeath;
				}
				lbl_personKnownAliases.text = knownAliasesText + peopleEntries[idx].knownAliases;
				lbl_personCitizenship.text = citizenText + peopleEntries[idx].citizenship;
				lbl_personAffiliations.text = affiliationsValueText + peopleEntries[idx].affiliations;
				// The three profile fields become one paragraph separated by newlines;
				// lbl_paragraphValue is shared by all three types.
				lbl_paragraphValue.text = peopleEntries[idx].profile1  + "\n" + peopleEntries[idx].profile2  + "\n" + peopleEntries[idx].profile3;
				break;
			case DbEntryTypes.Group:
				groupInfoGO.SetActive(true);
				lbl_groupName.text = groupEntries[idx].name;
				lbl_groupLocation.text = "Location: " + groupEntries[idx].location;
				lbl_groupLeader.text = "Leader: " + groupEntries[idx].leader;
				lbl_groupKeyPeople.text = "Key People: " + groupEntries[idx].keyPeople;
				lbl_groupEstimatedSize.text = "Estimated Size: " + groupEntries[idx].estimatedSize;
				lbl_groupPurpose.text = "Purpose: " + groupEntries[idx].purpose_products;
				lbl_paragraphValue.text = groupEntries[idx].profile1  + "\n" + groupEntries[idx].profile2  + "\n" + groupEntries[idx].profile3;
				break;
			case DbEntryTypes.Location:
				locationInfoGO.SetActive(true);
				lbl_locationCoordinates.text = "Coordinates: " + locationEntries[idx].coordinates;
				lbl_locationName.text = locationEntries[idx].name;
				lbl_locationOwner.text = "Owner: " + locationEntries[idx].owner_leader;
				lbl_paragraphValue.text = locationEntries[idx].profile1  + "\n" + locationEntries[idx].profile2  + "\n" + locationEntries[idx].profile3;
				break;
		}
		//Set a texture
		SetTextureToMaterial();
	}
	#endregion

	#region Button Creation
	//This is to create the buttons to see the entries in database 
	private void SetDbGroups()
	{
		CreateButtonInLeftPanel();
	}
	
	/// <summary>
	/// Builds the three button columns the same way. Each column is filled and then its parent is
	/// deactivated, leaving all three hidden afterwards.
	/// </summary>
	private void CreateButtonInLeftPanel()
	{
		//Need object positions
		GameObject locationParent = GameObject.FindGameObjectWithTag("Locations");
		GameObject groupsParent = GameObject.FindGameObjectWithTag("Groups");
		GameObject peopleParent = GameObject.FindGameObjectWithTag("People");
		
		for(int x = 0; x < locationEntries.Count; x++)
		{
			GameObject lbuttonGO = Instantiate(buttonPrefab, locationButtonPos, Quaternion.identity) as GameObject;
			lbuttonGO.transform.parent = locationParent.transform;
			// The position is applied as local after parenting, starting at locationButtonPos and
			// stepping by buttonOffset. With (0,0,0) and an offset of (0,-30,0), the buttons land
			// at y 0, -30 and -60. The position field itself advances, so a second call would
			// continue below the last button.
			lbuttonGO.transform.localPosition = locationButtonPos;
			//This is to get the script
			lbuttonGO.GetComponent<UIButtonMessage>().target = this.gameObject;
			locationButtonPos += buttonOffset;
			lbuttonGO.GetComponentInChildren<UILabel>().text = locationEntries[x].name;
			// idx and type let SetIndex call LoadEntry for this entry when clicked and match it
			// against search results.
			lbuttonGO.GetComponent<SetIndex>().idx = x;
			lbuttonGO.GetComponent<SetIndex>().type = DbEntryTypes.Location;
			lbuttonGO.GetComponent<ResizeButton>().ResizeButtonLabel(locationEntries[x].name) ;
		}
		locationParent.SetActive(false);

		for(int x = 0; x < groupEntries.Count; x++)
		{
			GameObject gbuttonGO = Instantiate(buttonPrefab, groupsButtonPos, Quaternion.identity) as GameObject;
			gbuttonGO.transform.parent = groupsParent.transform;
			gbuttonGO.transform.localPosition = groupsButtonPos;
			//This is to get the script
			gbuttonGO.GetComponent<UIButtonMessage>().target = this.gameObject;
			groupsButtonPos += buttonOffset;
			gbuttonGO.GetComponentInChildren<UILabel>().text = groupEntries[x].name;
			gbuttonGO.GetComponent<SetIndex>().idx = x;
			gbuttonGO.GetComponent<SetIndex>().type = DbEntryTypes.Group;
			gbuttonGO.GetComponent<ResizeButton>().ResizeButtonLabel(groupEntries[x].name) ;
		}
		groupsParent.SetActive(false);

		for(int x = 0; x < peopleEntries.Count; x++)
		{
			GameObject pbuttonGO = Instantiate(buttonPrefab, peopleButtonPos, Quaternion.identity) as GameObject;
			pbuttonGO.transform.parent = peopleParent.transform;
			pbuttonGO.transform.localPosition = peopleButtonPos;
			//This is to get the script
			pbuttonGO.GetComponent<UIButtonMessage>().target = this.gameObject;
			peopleButtonPos += buttonOffset;
			pbuttonGO.GetComponentInChildren<UILabel>().text = peopleEntries[x].name;
			pbuttonGO.GetComponent<SetIndex>().idx = x;
			pbuttonGO.GetComponent<SetIndex>().type = DbEntryTypes.People;
			pbuttonGO.GetComponent<ResizeButton>().ResizeButtonLabel(peopleEntries[x].name);
		}
		peopleParent.SetActive(false);
	}
	
	/// <summary>
	/// Sizes the sliced sprite to fit the label: the scaled label size plus both borders plus twice
	/// the gap between the label offset and the leading border. With relative size 5 by 1, label
	/// scale 17, borders of 4 on each side and the label at (10,-8), x is 85 + 8 + 12 = 105 and y
	/// is 17 + 8 + 8 = 33.
	/// </summary>
	private void ResizeButtonBackground(GameObject go1, string text)
	{
		GameObject go = base.gameObject;
		
		UILabel lbl = go.GetComponentInChildren<UILabel>();
		lbl.text = text; 
		
		UISlicedSprite sprite = go.GetComponentInChildren<UISlicedSprite>();
		
		Debug.LogError(sprite.name);
		
		Transform tsprite = sprite.transform;
		Vector3 size = lbl.transform.localScale;
		
		Transform tlbl = lbl.transform;
		Vector3 lblLocalPos = tlbl.localPosition;
		Vector3 lblScale = tlbl.localScale;
		
		size = lbl.relativeSize;
		size.x *= lblScale.x;
		size.y *= lblScale.y;
			
		size.x += (sprite.border.x+sprite.border.z)+((lblLocalPos.x-sprite.border.x)*2f);
		// The local y is negated, so a label at y -8 counts as an 8 unit offset.
		size.y += (sprite.border.y+sprite.border.w)+((-lblLocalPos.y-sprite.border.y)*2f);
		
		size.z = 1;

		tsprite.localScale = size;
	}
	
	#endregion

	#region Texture
	/// <summary>
	/// Loads the same resource for every entry. The as cast yields null when the resource is
	/// missing or not a Texture2D, and that null is then set on the material.
	/// </summary>
	private void SetTextureToMaterial()
	{
		tex = Resources.Load(databasePicturePath + "Picture here") as Texture2D;
		mat.SetTexture("_MainTex", tex);
		texValue.material = mat;
	}
	#endregion
	
}
