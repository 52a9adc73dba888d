/*
 * Drives the attachment button of the mail on screen: a click asks EmailManager to start a
 * transfer, and when the finished-transfer event reports that mail's ID, the button takes its
 * pressed look and the ID is recorded in LocalStoryDictionary. Hover tints the label red only
 * while no attachment is recorded for that mail. Each public method does nothing for the MC role.
 */
using UnityEngine;

public class EmailAttachmentDownload : MonoBehaviour {

	private const string spriteName = "MailAttachment";
	public EmailManager EmailManagerReference;
	public UILabel label;

	private Color defaultColor;
	
	void Awake()
	{
		defaultColor = label.color.gamma;
	}

	// Use this for initialization
	void Start () {
		MissionControllerManager.instance.FinishedFileTransferEvent += this.DownloadAttachmentSuccessful;
	}

	public void StartDownloadingFile()
	{
		if (GameInfo.gameRole == GameRole.MC)
			return;

		EmailManagerReference.StartDownloadingAttachment ();
	}

	private void DownloadAttachmentSuccessful(FileTransferTool.FileTransferType type, string ID)
	{
		// Transfers for any other mail are ignored, so a finished download only restyles the
		// button if its mail is still on screen.
		if (EmailManagerReference.CurrentEmailID == ID) {
			this.SetButtonAsAlreadyRead();
				
			
			if(!LocalStoryDictionary.instance.HasEmailAttachment(ID))
				LocalStoryDictionary.instance.AddAttachmentDownloaded(ID);
		}
	}

	public void OnHoverOver()
	{
		if (GameInfo.gameRole == GameRole.MC)
			return;

		if(!LocalStoryDictionary.instance.HasEmailAttachment(EmailManagerReference.CurrentEmailID))
			label.color = Color.red;
	}

	public void OnHoverOut()
	{
		if (GameInfo.gameRole == GameRole.MC)
			return;

		if(!LocalStoryDictionary.instance.HasEmailAttachment(EmailManagerReference.CurrentEmailID))
			label.color = defaultColor;
	}

	public void SetButtonAsAlreadyRead()
	{
		if (GameInfo.gameRole == GameRole.MC)
			return;

		label.color = Color.magenta;

		this.GetComponent<UISprite>().spriteName = this.GetComponent<UIButton>().normalSprite = "MailAttachmentPress";
		// With the collider off, NGUI sends no further clicks or hovers, so the same attachment
		// cannot be requested twice.
		this.GetComponent<Collider>().enabled = false;
	}

	public void ResetAttachmentButtonProperties()
	{
		if (GameInfo.gameRole == GameRole.MC)
			return;

		this.GetComponent<Collider>().enabled = true;
		label.color = defaultColor;
		this.GetComponent<UISprite>().spriteName = this.GetComponent<UIButton>().normalSprite = spriteName;
	}
}
