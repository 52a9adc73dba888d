/*
 * Loads a user's inbox XML from Resources by scene name, keeps the mails EmailParser lets through,
 * and adds one button row per mail under inbox. InitInbox builds the list and shows the first row.
 * SelectMail, ShowNextEmail and ShowPreviousEmail each restripe the table, tint the chosen row and
 * pass through ShowEmailText, which loads the body, fills the header labels and shows or hides the
 * attachment button. validEmails is shared state: CheckMailsAvailable grows it and the parser
 * filters against it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EmailManager : MonoBehaviour {

	//Public variables
	public GameObject emailInstance;
	public Color selectedMailColor;
	public GameObject inbox;

	//Private variables
	public List<TextAsset> inboxes;
	public TextAsset currentInbox;
	public List<Email> emailList;
	private string currentEmailID;
	/// <summary>
	/// IDs may repeat here, since CheckMailsAvailable appends without checking for entries already
	/// present.
	/// </summary>
	private List<string> validEmails = new List<string>();
	public string CurrentEmailID
	{
		get
		{
			return currentEmailID;
		}
	}

	public List<string> ValidEmailIDs
	{
		set
		{
			validEmails = value;
		}
		get
		{
			return validEmails;
		}
	}
	private EmailParser emailParser;
	
	public UILabel emailText;
	public UILabel from;
	public UILabel to;
	public UILabel subject;
	public UILabel cc;
	public UILabel date;
	public UILabel AttachementsLabel;
	public GameObject AttachementsButton;
	public ScrollWithButtons scrollBar;

	/// <summary>
	/// Sibling index of the shown row under inbox; next and previous step from it, and SelectMail
	/// resyncs it on click.
	/// </summary>
	public int currentEmail;

	[SerializeField]
	private SECTR_AudioCue _clickEmailInboxEntry;
	
	[SerializeField]
	private SECTR_AudioCue _loginSuccessSound;
	
	// Use this for initialization
	void Awake () {
		// Passing true includes inactive children, so scroll views under hidden panels are reset
		// too.
		this.scrollViews = this.GetComponentsInChildren<UIScrollView>(true);
	}
	// Use this for initialization
	void Start () {
	}

	void OnEnable()
	{
		this.ResetScrollViews();
	}

	void OnDisable()
	{
		this.ResetScrollViews();
	}

	private void ResetScrollViews()
	{
		for (int i = 0; i < this.scrollViews.Length; ++i)
		{
			UIScrollView scrollView = this.scrollViews[i] as UIScrollView;
			
			if (scrollView != null)
			{
				scrollView.ResetPosition();
			}
		}
	}

	public void DestroyInboxEmails()
	{
		foreach (Transform child in inbox.transform)
		{
			// Unity destroys these at the end of the frame, so the children still exist when
			// Reposition runs just below.
			Destroy(child.gameObject);
		}

		inbox.GetComponent<UITable>().Reposition();
	}
	public void InitInbox(string user)
	{

		currentInbox = GetInbox(user);
		


		if(currentInbox != null)
		{
			emailParser = this.GetComponent<EmailParser>();
			// AddNewEmail appends a row per parsed mail; rows already under inbox are only removed
			// through DestroyInboxEmails.
			emailList = emailParser.GetParsedInformation(currentInbox, this.validEmails);
			AddNewEmail();
			// The first mail is only shown when at least one mail passed the filter.
			if(emailList.Count > 0)
			{
				ShowFirstEmail();
			}
			
		}

		//Only play the sound if this is the first time logging in as this user
		Debug.Log ("Try to play login sound");
		// The lookup has to come before the assignment below; with the order swapped, the sound
		// would never play.
		if(!this._users.ContainsKey(user))
		{
			JallaTec.Factory.NewWithHighestPriority(_loginSuccessSound, Vector3.zero, null).InstantiateAndPlay();
		}
		
		
		//Remember the user
		this._users[user] = true;
		
		
	}

	private readonly Dictionary<string, bool> _users = new Dictionary<string, bool>();

	/// <summary>
	/// Parses the user's inbox with the current list as its filter, then appends every surviving ID
	/// to that same list and returns an array copy; calling it twice can add the same IDs again.
	/// </summary>
	public string[] CheckMailsAvailable(string user)
	{
		TextAsset inbox = GetInbox(user);
		if(inbox != null)
		{
			EmailParser emailParser = this.GetComponent<EmailParser>();
			List<Email> listEmailsChecking = emailParser.GetParsedInformation(inbox, validEmails);
			foreach(Email mail in listEmailsChecking)
			{
				validEmails.Add(mail.emailID);
			}
		}
		else 
		{
			Debug.LogError("ERROR: currentInbox is null. Cannot display emails");
		}
		return validEmails.ToArray();
	}


	private TextAsset GetInbox(string user)
	{
		// The path is the scene name, a slash, then Inbox_ and the user: user A in scene Lab loads
		// Lab/Inbox_A. The as cast gives null for a missing or non-text asset.
		TextAsset inbox = Resources.Load(Application.loadedLevelName + "/Inbox_" + user) as TextAsset;


		return inbox;
	}

	private void ShowFirstEmail()
	{
		MailData firstMail = inbox.transform.GetChild(0).GetComponent<MailData>();
		string firstID = firstMail.curEmail.emailID;
		currentEmail = 0;
		ShowEmailText(firstID, firstMail);
		inbox.GetComponent<UITable>().Reposition();
		inbox.transform.LocalSetY(392);
	}

	public void SelectMail()
	{
		// Blocking selection while the transfer HUD is open keeps currentEmailID fixed, and the
		// finished-transfer handler compares against that ID.
		if(FileTransferManager.instance.IsFileTransferHUDOpen)
		{
			Debug.LogError("ERROR: Cannot select another email while downloading this emails attachment");
			return;
		}
		
		
		UIButton selectedMail = UIButton.current;
		// Passing null restripes every row, clearing the old highlight before this row is tinted.
		inbox.GetComponent<EvenOddManager>().UpdateTable(null);
		
		selectedMail.defaultColor = ColorHelper.SelectMailColor;
		selectedMail.hover = ColorHelper.SelectMailColor;
		selectedMail.UpdateColor();
		MailData data = selectedMail.GetComponent<MailData>();
		currentEmail = selectedMail.transform.GetSiblingIndex();
		string selectedEmailID = data.curEmail.emailID;
		if(selectedEmailID != this.currentEmailID)
		{
			JallaTec.Factory.NewWithHighestPriority(_clickEmailInboxEntry, Vector3.zero, null).InstantiateAndPlay();
		}
		ShowEmailText(selectedEmailID, data);
		if(!selectedMail.GetComponent<MailData>().isRead){
			selectedMail.GetComponent<MailData>().isRead = true;
		}
	}
	
	public void ShowNextEmail(){
		int childCount = inbox.transform.childCount;

		currentEmail++;
		// Wraps past the last row: with 4 rows and currentEmail 3, it becomes 4 % 4 = 0. With no
		// rows, the modulo divides by zero and throws.
		currentEmail = (currentEmail) % childCount;

		// A wrap to the top resets the scroll bar, indices above 5 call GoDown, and indices 1 to 5
		// leave it untouched.
		if(currentEmail == 0){
			scrollBar.Reset();
		}
		else if(currentEmail > 5){
			scrollBar.GoDown();
		}

		UIButton selectedMail = inbox.transform.GetChild(currentEmail).GetComponent<UIButton>();
		inbox.GetComponent<EvenOddManager>().UpdateTable(null);
		
		selectedMail.defaultColor = ColorHelper.SelectMailColor;
		selectedMail.hover = ColorHelper.SelectMailColor;
		selectedMail.UpdateColor();
		MailData data = selectedMail.GetComponent<MailData>();
		string selectedEmailID = data.curEmail.emailID;
		ShowEmailText(selectedEmailID, data);
		if(!selectedMail.GetComponent<MailData>().isRead)
		{
			selectedMail.GetComponent<MailData>().isRead = true;
		}
	}
	
	public void ShowPreviousEmail(){
		int childCount = inbox.transform.childCount;
		
		currentEmail--;
		// C# % keeps the dividend's sign, so childCount is added before the second modulo: from 0
		// with 4 rows, -1 % 4 = -1, then (-1 + 4) % 4 = 3.
		currentEmail = ((currentEmail) % childCount + childCount) % childCount;

		// Only a wrap from the first row lands on the last, so the bar jumps to its end; every
		// other step calls GoUp.
		if(currentEmail == childCount-1){
			scrollBar.Last();
		}
		else{
			scrollBar.GoUp();
		}

		UIButton selectedMail = inbox.transform.GetChild(currentEmail).GetComponent<UIButton>();
		inbox.GetComponent<EvenOddManager>().UpdateTable(null);
		
		selectedMail.defaultColor = ColorHelper.SelectMailColor;
		selectedMail.hover = ColorHelper.SelectMailColor;
		selectedMail.UpdateColor();
		MailData data = selectedMail.GetComponent<MailData>();
		string selectedEmailID = data.curEmail.emailID;
		ShowEmailText(selectedEmailID, data);
		if(!selectedMail.GetComponent<MailData>().isRead){
			selectedMail.GetComponent<MailData>().isRead = true;
		}
	}
	
	private void ShowEmailText(string emailID, MailData data)
	{	
		string emailPath = Application.loadedLevelName + "/" + emailID;

		//A simple hack to check off "Read Email" objective. This is similar to checking intel
		//Works for email that are read by specific roles too.
		LocalStoryDictionary.instance.NewEmaiRead(emailID);

		if (GameInfo.gameRole == GameRole.MC)
		{
			if(LocalStoryDictionary.instance.HasEmailAttachment(emailID))
			{
				this.AttachementsLabel.color = Color.magenta;
				this.AttachementsButton.GetComponent<EmailAttachmentDownload>().SetButtonAsAlreadyRead();

			}
			else
			{
				this.AttachementsButton.GetComponent<EmailAttachmentDownload>().ResetAttachmentButtonProperties();

			}
		}

		currentEmailID = emailID;
		TextAsset email = Resources.Load(emailPath) as TextAsset;
		string tempText = email.text;
		// Only the first bracket pair is handled: for "code [Door_A] now", IndexOf gives 5 and 12,
		// so the length is 12 - 5 + 1 = 8 and the tag is "[Door_A]". A '[' with no later ']' gives
		// a negative length, and Substring throws.
		if(tempText.Contains("["))
		{
			//substring the variable tag from the whole tempText which would be a substring of [Security_Keypad_Value]
			string variableTag = tempText.Substring( tempText.IndexOf("["), tempText.IndexOf("]") - tempText.IndexOf("[") + 1);
			
			//Take out [] from the tag
			string tag = variableTag.Substring(1, variableTag.Length - 2);
			
			
			
			//Find all the interactable objects that have the variable tag on the item
			GameObject[] interactObjects = GameObject.FindGameObjectsWithTag("InteractableObject");
			
			//Find the security keypad with the tag of Keypad_SecurityKeypadVariable
			for(int i = 0; i < interactObjects.Length; i++)
			{
				InteractableObject[] interactScripts =  interactObjects[i].GetComponents<InteractableObject>();
				for(int j = 0; j < interactScripts.Length; j++)
				{
					if(interactScripts[j].GetComponent<SecurityKeyPad>() != null)
					{
						//Found the keypad
						if(tag == interactScripts[j].GetComponent<SecurityKeyPad>().tag)
						{
							string securityCodeNumber = interactScripts[j].GetComponent<SecurityKeyPad>().keypadCode;
							
							//Show the correct code number
							tempText = tempText.Replace(variableTag, securityCodeNumber);
							// Replace swaps every occurrence of the tag; break leaves only the
							// inner loop, and later matches find nothing left to replace. If no
							// keypad's tag matches, the bracketed text stays visible.
							break;
						}
					}
				}
			}
		}
		
		emailText.text =  tempText;
		date.text = data.dateVal.text;
		subject.text = data.subjectVal.text;
		from.text = data.fromVal.text;
		to.text = data.toVal;
		cc.text = data.ccVal;
		AttachementsLabel.text = data.attachment;


		// An empty attachment string hides the button; a mail with no Attachment element keeps the
		// empty default from Email.
		if(AttachementsLabel.text == string.Empty)
		{
			NGUITools.SetActive(AttachementsButton.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(AttachementsButton.gameObject, true);
		}
		//Reset the scroll bars
		this.ResetScrollViews();
		
	}
	
	private void AddNewEmail(){
		Debug.Log("The email list has :" + emailList.Count);
		for(int i = 0; i < emailList.Count; i++){
			GameObject email = EmailLayout();
			EmailData(email, emailList[i]);
		}
	}
	
	private GameObject EmailLayout(){
		GameObject email = NGUITools.AddChild(inbox, emailInstance);
		
		
		email.name = email.name.Replace("(Clone)", string.Empty);
		
		EventDelegate.Set(email.GetComponent<UIButton>().onClick, SelectMail);
		email.transform.localRotation = Quaternion.Euler(0,0,0);
		
		inbox.GetComponent<EvenOddManager>().UpdateTable(email);
		
		return email;
	}
	
	private void EmailData(GameObject email, Email mail){
		email.GetComponent<MailData>().SetDataFromXml(mail);
	}

	public void StartDownloadingAttachment()
	{
		this.AttachementsLabel.color = Color.magenta;
		if (!LocalStoryDictionary.instance.HasEmailAttachment (this.CurrentEmailID)) 
		{
			// The ID passed here is what the finished-transfer handler in EmailAttachmentDownload
			// compares to CurrentEmailID.
			FileTransferManager.instance.CreateOrRunFileTransfer (3f, FileTransferTool.FileTransferType.Downloading, this.CurrentEmailID);
		}
	}
	
	
	private UIScrollView[] scrollViews;
}
