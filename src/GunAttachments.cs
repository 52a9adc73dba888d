/*
 * Shows or hides the attachment models on a gun: adding a LAM or silencer activates its object and
 * removing it deactivates that object. Other attachment types and unassigned objects are ignored.
 */
using UnityEngine;

public class GunAttachments : MonoBehaviour
{
	public GameObject LAMGameObject;
	public GameObject SupressorGameObject;
	public GameObject pickableGun;
	public GameObject gunModel;
	
	public void AddAttachment(Attachment.AttachmentTypes attachmentTypes)
	{
		switch(attachmentTypes)
		{
		case Attachment.AttachmentTypes.LAM:
			if (LAMGameObject != null)
			{
				LAMGameObject.SetActive(true);
			}
			break;
		case Attachment.AttachmentTypes.Silencer:
			if (SupressorGameObject != null)
			{
				SupressorGameObject.SetActive(true);
			}
			break;
		}
	}
	
	/// <summary>
	/// Mirrors AddAttachment, so adding and then removing an attachment leaves its object inactive
	/// again.
	/// </summary>
	public void RemoveAttachment(Attachment.AttachmentTypes attachmentTypes)
	{
		switch(attachmentTypes)
		{
		case Attachment.AttachmentTypes.LAM:
			if (LAMGameObject != null)
			{
				LAMGameObject.SetActive(false);
			}
			break;
		case Attachment.AttachmentTypes.Silencer:
			if (SupressorGameObject != null)
			{
				SupressorGameObject.SetActive(false);
			}
			break;
		}	 	
	}
}
