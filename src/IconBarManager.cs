/*
 * Holds the hacker's icon bar. Awake publishes the instance, re-enables every child UIButton,
 * inactive ones included, and caches the UIWidget. DisableBar uses that widget to hide the bar
 * instantly, and FadeInBar uses it to fade the bar in. GetParsedInformation reads Icon elements
 * from an XML asset into both iconList and icons_list_dic, one entry per icon in document order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

public class IconBarManager : MonoBehaviour
{
	public static IconBarManager instance;
	#region Structs
	/// <summary>
	/// Plain value type; GetParsedInformation leaves any field null whose child element is absent.
	/// </summary>
	public struct Icon
	{
		public string name;
		public string tooltipDescription;
		public string picture;
		public string prefab;
		
		public Icon(string name, string tooltipDescription, string picture, string prefab)
		{
			this.name = name;
			this.tooltipDescription = tooltipDescription;
			this.picture = picture;
			this.prefab = prefab;
		}
	}
	#endregion

	#region public Variable
	public Icon icon;
	/// <summary>
	/// Filled in step with icons_list_dic, so equal indexes in the two lists refer to the same
	/// icon.
	/// </summary>
	public List<Icon> iconList;

	// Get a list of icons from xml
	public List<Dictionary<string, string>> icons_list_dic = new List<Dictionary<string, string>>();
	
	//Holds the buttons when created in CreateIconButtons
	public GameObject buttonPrefab;

	//Xml holder
	public TextAsset IconListXmlFile;
	#endregion


	#region Private Variables
	/// <summary>
	/// Rebuilt for each icon during parsing and then added to icons_list_dic, so the last parsed
	/// icon's dictionary remains here.
	/// </summary>
	Dictionary<string, string> obj;
	//Icon
	private string iconTexturesPath = "UI/Hacking/IconBarIcons/";
	private string iconPrefabPath = "UI/IconBar/Prefab/";
	
	//Button 
	private Texture2D buttonUp_tex;
	private Texture2D buttonDown_tex; 

	//For xml parsing
	XmlDocument xmlDoc;
	XmlNode xmlNode;
	private Vector3 iconButtonPos;
	private UIWidget widget;
	#endregion

	#region Awake
	void Awake()
	{
		instance = this;
		// The true argument also includes buttons on inactive children.
		List<UIButton> Buttons = GetComponentsInChildren<UIButton>(true).ToList();
		Buttons.ForEach(x =>
		                {
			x.isEnabled = true;
		});
		widget = GetComponent<UIWidget>();
	}
	#endregion

	#region XMl Parsing

	private void GetParsedInformation()
	{
		xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(IconListXmlFile.text);
		XmlNodeList xnList = xmlDoc.GetElementsByTagName("Icon");
		foreach (XmlNode xn in xnList)
		{
			XmlNodeList childnodes = xn.ChildNodes;
			// Creating a new dic
			obj = new Dictionary<string, string>();
			
			//Parsing the icon
			Icon icon = new Icon();
			// Only Name, Picture, Prefab and Tooltip children are read; other elements are
			// ignored. A repeated child, such as two Name elements, makes Dictionary.Add throw
			// ArgumentException.
			foreach (XmlNode childdNode in childnodes)
			{
				if (childdNode.Name == "Name")
				{
					icon.name = childdNode.InnerText;
					//Adding a name in dic
					obj.Add("Name", childdNode.InnerText);
				}
				if (childdNode.Name == "Picture")
				{
					icon.picture = childdNode.InnerText;
					//Adding a name in dic
					obj.Add("Picture", childdNode.InnerText);
				}
				if (childdNode.Name == "Prefab")
				{
					icon.prefab = childdNode.InnerText;
					//Adding a name in dic
					obj.Add("Prefab", childdNode.InnerText);
				}
				if (childdNode.Name == "Tooltip")
				{
					icon.tooltipDescription = childdNode.InnerText;
					//Adding a name in dic
					obj.Add("Tooltip", childdNode.InnerText);
				}
			}
			// Icon is a struct, so the list stores a copy of the filled value.
			iconList.Add(icon);
			icons_list_dic.Add(obj);
		}
	}


	#endregion

	public void DisableBar()
	{
		// Zero alpha hides the bar at once.
		widget.alpha = 0.0f;
	}

	public void FadeInBar()
	{
		// Tweens the widget's alpha up to 1 over half a second.
		TweenAlpha.Begin(widget.gameObject, 0.5f, 1);
	}
}
