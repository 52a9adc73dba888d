using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gun attachments chosen in the loadout menu; MissionInfoCarrier takes them into the mission.
/// </summary>
public class WeaponsAddonManager : MonoBehaviour
{
	public static WeaponsAddonManager instance;

	public List<Attachment.AttachmentTypes> AttachmentsList = new List<Attachment.AttachmentTypes>();

	private void Awake()
	{
		instance = this;
	}
}
