/*
 * Names the Background child's sprite after the chosen icon type, in edit mode as well as in play.
 * Awake captures the enum name and Update reassigns it every frame, so sprites must be named
 * exactly like the enum members.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OS_IconType : MonoBehaviour {
		
	public enum IconType{
		FileAudio, 
		FileDatabase,
		FileExe,
		FileFolder,
		FileFolderLocked,
		FileImage,
		FileSpreadsheet,
		FileSystem,
		FileTextLog,
		FileVideo,
		IconCDDrive,
		IconComputer,
		IconFloppyDisk,
		IconHDDrive, 
		IconMail,
		IconNetwork,
		IconTrashcan,
		IconWebBrowser,
	}
	
	public IconType iconType;
	
	string iconPath;
	
	private string spriteName;
	
	string os_iconPath = "Art/UI/PC OS/";
	
	void Awake(){
		
		// Captured only here, so a later iconType change shows only after Awake runs again.
		iconPath = iconType.ToString();
		spriteName = transform.FindChild("Background").GetComponent<UISprite>().spriteName;
	}

	void Update(){

		spriteName = iconPath;
		transform.FindChild("Background").GetComponent<UISprite>().spriteName = spriteName;
	}
	
	void ResizeToSpriteSize(){
		
		Transform background = transform.FindChild("Background");
		Debug.LogError("No outer .width in NGUI 3.0");
	}
}
