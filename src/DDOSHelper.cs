/*
 * Drives the DDoS button. Every frame it shows the hacker's remaining DDoS count and enables the
 * button only while charges remain and no DDoS is active. On a successful launch it starts every
 * child countdown, inactive ones included, with the returned timeout. It then listens to the first
 * countdown's stop event, which ends the DDoS and removes the listener.
 */
using System.Linq;
using UnityEngine;

public class DDOSHelper : Photon.MonoBehaviour
{
	public UILabel availableDDOSLabel;
	private UIButton uiImageButton;

	private HackerController hackerController;
	private DDOS ddos;

	private UICountdown counterEventListener;



	public void Awake()
	{
		uiImageButton = GetComponent<UIButton>();
	}

	public void Start()
	{
		hackerController = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackerController>();
		ddos = GameObject.FindGameObjectWithTag("Hacker").GetComponentInChildren<DDOS>();
		UpdateLabel();
	}

	public void Update()
	{
		UpdateLabel();
	}

	public void LaunchDDOS()
	{
		float ddosTimeOut;
		if (ddos.TryLaunchingDDOS(out ddosTimeOut))
		{
			UICountdown[] countDowns = GetComponentsInChildren<UICountdown>(true).ToArray();
			foreach (UICountdown counter in countDowns)
			{
				counter.BeginCountdown(ddosTimeOut);
			}
			counterEventListener = countDowns[0];
			counterEventListener.StoppedCounterEvent += StopDDOS;
		}
		UpdateLabel();

	}

	void StopDDOS() {
		Debug.Log("Unsubscribing from counter in DDOS and stopping it");
		counterEventListener.StoppedCounterEvent -= StopDDOS;
		ddos.StopDDOS();
	}

	private void UpdateLabel()
	{
		int ddos = hackerController.AvailableDdos;

		if (availableDDOSLabel != null)
		{
			availableDDOSLabel.text = ddos.ToString();
		}

		// this.ddos is the DDOS field; the local int declared above shadows the name inside this
		// method.
		bool enabled = ddos > 0 && !this.ddos.DdosInProgress;
		if (uiImageButton != null)
		{
			uiImageButton.isEnabled = enabled;
		}



	}
}
