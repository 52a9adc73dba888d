using System.Collections;
using UnityEngine;

/// <summary>
/// The file transfer window: the label flashes while the file moves; when the time is up every
/// player hears of the finished transfer (MissionControllerManager.FinishedFileTransferEvent) and
/// the window closes a moment later.
/// </summary>
public class FileTransferTool : MonoBehaviour
{
	/// <summary>
	/// Sent over RPC by name.
	/// </summary>
	public enum FileTransferType
	{
		Downloading,
		Uploading
	}

	public UILabel statusLabel;
	public float closeDelay = 1f;

	private FileTransferType transferType;
	private string transferId;
	private float timeLeft;
	private bool isTransferring;

	public FileTransferType TransferType
	{
		get { return transferType; }
	}

	public void Run(float time, FileTransferType type, string id)
	{
		transferType = type;
		transferId = id;
		timeLeft = time;
		isTransferring = true;
		NGUITools.SetActive(gameObject, true);
		MissionControllerManager.instance.FileTransferFlashingCoroutine(this);
	}

	void Update()
	{
		if (!isTransferring)
		{
			return;
		}
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f)
		{
			isTransferring = false;
			StopCoroutine("FlashingText");
			MissionControllerManager.instance.FileTransferCloseCoroutine(this, transferId);
		}
	}

	public IEnumerator FlashingText()
	{
		while (isTransferring)
		{
			statusLabel.enabled = !statusLabel.enabled;
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// The transfer is done: the label stays on and the window closes after closeDelay.
	/// </summary>
	public void FileTransferFinished()
	{
		statusLabel.enabled = true;
		MissionControllerManager.instance.CloseFileTransfer(this);
	}

	public IEnumerator CloseTransferAfterDelay()
	{
		yield return new WaitForSeconds(closeDelay);
		NGUITools.SetActive(gameObject, false);
	}

	/// <summary>
	/// Closes the window; the transfer does not finish.
	/// </summary>
	public void Abort()
	{
		isTransferring = false;
		StopCoroutine("FlashingText");
		statusLabel.enabled = true;
		NGUITools.SetActive(gameObject, false);
	}
}
