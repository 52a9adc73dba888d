using UnityEngine;

/// <summary>
/// Opens the file transfer window, creating it from its prefab the first time.
/// </summary>
public class FileTransferManager : MonoBehaviour
{
	public static FileTransferManager instance;

	public GameObject fileTransferPrefab;
	public FileTransferTool FileTransferTool;

	public bool IsFileTransferHUDOpen
	{
		get { return FileTransferTool != null && NGUITools.GetActive(FileTransferTool.gameObject); }
	}

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Transfers the file with that id in the given seconds.
	/// </summary>
	public void CreateOrRunFileTransfer(float time, FileTransferTool.FileTransferType transferType, string id)
	{
		if (FileTransferTool == null)
		{
			FileTransferTool = NGUITools.AddChild(gameObject, fileTransferPrefab).GetComponent<FileTransferTool>();
		}
		FileTransferTool.Run(time, transferType, id);
	}
}
