/*
 * Turns inbox XML text into Email objects: every Email element is read field by field, its
 * Condition children are collected, and the mail is kept or dropped by one of three checks. On the
 * server, the conditions are evaluated against the story dictionaries. Elsewhere, a mail is kept
 * if its ID is in the given valid list, with a fallback to local-only conditions when it is not,
 * and full conditions are used if that list is empty. CheckConditions requires every condition to
 * hold.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class EmailParser : MonoBehaviour {
	private XmlDocument xmlDoc;
	private XmlNode xmlNode;
	private enum EmailLogic {Equal , Lesser , Greater  }
	private enum EmailVarType {Int , Bool , String }
	public List<Dictionary<string, string>> email_list_dic = new List<Dictionary<string, string>>();

	//Returns all email valid
	public List<Email> GetParsedInformation(TextAsset currentInbox, List<string> validIDsHacker)
	{
		
		List<Email> listEmails = new List<Email>();
		//check to see if there is an inbox...ie if servers exist
		if(currentInbox == null)
		{
			return listEmails;
		}
		
		xmlDoc = new XmlDocument();
		// With no resolver, DTDs and external entities named in the inbox text are not fetched.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(currentInbox.text);

		Dictionary<string, string> dic;
		
		XmlNodeList email = xmlDoc.GetElementsByTagName("Email");
		List<XmlNode> conditionList = new List<XmlNode>();

		foreach (XmlNode node in email) {
			
			XmlNodeList child = node.ChildNodes;
			dic = new Dictionary<string, string>();
			Email valueEmail = new Email();
			bool resultCheckCondition =true;
			// The shared list is cleared for each mail, so conditions never carry over to the next
			// one.
			conditionList.Clear();
			foreach (XmlNode element in child) {
				if (element.Name == "emailID") {
					valueEmail.emailID = element.InnerText;
					// Tabs are removed from the ID kept on the mail and from the dictionary
					// value used for the valid-ID check.
					valueEmail.emailID = valueEmail.emailID.Replace("\t", string.Empty);
					// Dictionary.Add throws on a repeated key, so a mail with two emailID, Subject
					// or other listed elements fails the whole parse.
					dic.Add("emailID", valueEmail.emailID);
				}
				if (element.Name == "Subject") {
					valueEmail.subject = element.InnerText;
					dic.Add("Subject",element.InnerText);
				}
				if (element.Name == "From") {
					valueEmail.from = element.InnerText;
					dic.Add("From",element.InnerText);
				}
				if (element.Name == "To") {
					valueEmail.to = element.InnerText;
					dic.Add("To",element.InnerText);
				}
				if (element.Name == "Date") {
					valueEmail.date = element.InnerText;
					dic.Add("Date",element.InnerText);
				}
				if (element.Name == "Attachment") {
					valueEmail.attachment = element.InnerText;
					dic.Add("Attachment",element.InnerText);
				}
				if (element.Name == "Condition") 
				{
					conditionList.Add(element);
					
				}
			}

			if(GameInfo.isServer)
			{
				if(conditionList.Count > 0)
				{
					resultCheckCondition = this.CheckConditions(conditionList);
				}
			}
			else //MC role check against list of valid IDs
			{
				if(validIDsHacker.Count > 0)
				{
					// dic["emailID"] throws KeyNotFoundException for a mail with no emailID
					// element.
					if (!validIDsHacker.Contains(dic["emailID"]))
						resultCheckCondition = false;
					else
						Debug.Log("Hacker contains email with ID: " + dic["emailID"]);

					if (!resultCheckCondition)
					{
						// CheckConditions returns true on an empty list, so a mail outside the
						// list is still kept when it has no Condition elements, or when all of its
						// conditions hold against local values alone.
						resultCheckCondition = this.CheckConditions(conditionList, true);
						Debug.Log("Checking email only in the local story dictionary. Should be added: " + resultCheckCondition + " " + dic["emailID"]);
					}
				}
				else
				{
					Debug.LogError("ERROR: List of valid emailIDs is empty.");

					if(conditionList.Count > 0)
					{
						resultCheckCondition = this.CheckConditions(conditionList);
					}
				}
			}
			
			if(resultCheckCondition)
				listEmails.Add(valueEmail);
		}
		return listEmails;
	}


	/// <summary>
	/// Every condition must hold; a failure clears the result without stopping the loop, and an
	/// empty list gives true. A missing Type or Logic child defaults to String and Equal.
	/// </summary>
	private bool CheckConditions(List<XmlNode> conditionNodes, bool onlyLocalStoryDict = false)
	{
				
				bool resultConditions = true;
					for(int i = 0; i < conditionNodes.Count; i++)
					{
						
						XmlNodeList conditions = conditionNodes[i].ChildNodes;
						EmailVarType emailVarType = EmailVarType.String;
						EmailLogic emailLogic = EmailLogic.Equal;
						string variableName = string.Empty;
						
						// Without a Value child this stays a bare object, and the int, bool and
						// string conversions below throw on it.
						object objectValue =new object();;
						

						//Parse the children conditions
						foreach (XmlNode conditionChildren in conditions) {
							
							

							if (conditionChildren.Name == "Type") {
								// Enum.Parse is case-sensitive here, so Type must be exactly Int,
								// Bool or String and Logic must be Equal, Lesser or Greater;
								// anything else throws.
								emailVarType = (EmailVarType) System.Enum.Parse(typeof(EmailVarType),conditionChildren.InnerText);
								
							}
							
							if (conditionChildren.Name == "Variable") {
								variableName = conditionChildren.InnerText;
							}
							
							if(conditionChildren.Name == "Value")
							{
								objectValue = conditionChildren.InnerText;
							}
							
							if(conditionChildren.Name == "Logic")
							{
								emailLogic = (EmailLogic) System.Enum.Parse(typeof(EmailLogic),conditionChildren.InnerText);
								
							}
							
							
						}
						
						switch(emailVarType)
						{
							case EmailVarType.Int:
								
								//Get State
								int resultStateInt = LocalStoryDictionary.instance.GetInt(variableName);
								
								//Get the global state if local state doesnt matter
								if(!onlyLocalStoryDict && resultStateInt == 0)
								{
									// A local 0 counts as unset: with local 0 and global 5, 5 is
									// compared, so a local 0 cannot override a global value unless
									// onlyLocalStoryDict is set.
									resultStateInt = GlobalStoryDictionary.instance.GetInt(variableName);
								}
								int valueToComparedInt = resultStateInt;
								
								
								int xmlValueInt =System.Convert.ToInt32(objectValue);
								
								
								switch(emailLogic)
								{
									case EmailLogic.Equal:
										if(valueToComparedInt != xmlValueInt)
											resultConditions = false;
										break;
									// Greater needs the state to be above Value: state 3 against
									// Value 3 fails and 4 passes; Lesser is the mirror.
									case EmailLogic.Greater:
										if(valueToComparedInt <= xmlValueInt)
											resultConditions = false;
										break;
									case EmailLogic.Lesser:
										if(valueToComparedInt >= xmlValueInt)
											resultConditions = false;
										break;
								}
								
								break;
							case EmailVarType.Bool:
								
								bool globalValue = GlobalStoryDictionary.instance.GetBool(variableName);
								bool localValue = LocalStoryDictionary.instance.GetBool(variableName);
								
								// Value must read True or False in any letter case, else this
								// throws.
								bool xmlValueBool = System.Convert.ToBoolean(objectValue);

								// A local key wins outright, even when false; the global value is
								// consulted only when the local key is absent and
								// onlyLocalStoryDict is false. With neither key usable, an unset
								// variable counts as false, so only a Value of false passes.
								if(LocalStoryDictionary.instance.HasKey(variableName))
								{
									//Dont care about global dictionary, check against the local value only
									if(localValue != xmlValueBool)
										resultConditions = false;
								}
								else if(GlobalStoryDictionary.instance.HasKey(variableName) && !onlyLocalStoryDict)
								{
									//Dont care about the local storydictionary check, check agains the global value only
									if(globalValue != xmlValueBool)
										resultConditions = false;
								}
								else
								{
									//Local and global dictionaries dont have the key. Check the default bool of the xmlValue. 
									if(xmlValueBool)
										resultConditions = false;
								}
								
								
								
								break;
							case EmailVarType.String:
								
								//Get State
								string resultState = LocalStoryDictionary.instance.GetString(variableName);
								
								//Get the global state if local state doesnt matter
								if(resultState == string.Empty && !onlyLocalStoryDict)
								{
									// An empty local string counts as unset and falls back to the
									// global one, as 0 does for ints.
									resultState = GlobalStoryDictionary.instance.GetString(variableName);
								}
								string valueToCompared = resultState;
								
								string xmlValue = (string)objectValue;
								
								
								// Logic is ignored for strings; the comparison is ordinal and
								// case-sensitive.
								if(valueToCompared != xmlValue)
									resultConditions = false;
								break;
						}
						
						
						
					}//end of email condition for each
		
		
		return resultConditions;
	}
}
