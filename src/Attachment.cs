using UnityEngine;

/// <summary>
/// Marks an equipment wheel button as the one for this gun attachment.
/// </summary>
public class Attachment : MonoBehaviour
{
	/// <summary>
	/// Parsed by name from save data.
	/// </summary>
	public enum AttachmentTypes
	{
		Silencer,
		LAM,
		ExtendedMagazine,
		HairTrigger,
		ErgonomicGrip,
		BarrelWeight
	}

	public AttachmentTypes attachmentType;
}
