/*
 * Plays a reboot-and-redial sequence on the network view HUD. RebootTimer is a coroutine that
 * shows a termination panel, resets each network node, counts down from maxSeconds, raises
 * OnBeginDialup, then animates a dialing line of dots ending in a connected message.
 * FinishRebootingHacker hides every widget, puts the player back on the initial home node, tells
 * the network logic rebooting is done and raises OnEndDialup. Awake sets a static instance for
 * other code, which must start RebootTimer with StartCoroutine and later call
 * FinishRebootingHacker.
 */
using UnityEngine;
using System.Collections;

public class RebootingNetViewHUD : MonoBehaviour {
	public UILabel dialingLabel;
	public UILabel connetionterminated;
	public UISprite connetionterminatedBG;
	public UILabel connectedLabel;
	public UILabel rebootLabel;
	public UILabel timer;
	public UISprite BackgroundSprite;
	int _counter;

	public static RebootingNetViewHUD instance;
	int _maxDot;
	int _count;
	int maxSeconds = 3;

	private enum State {
		Initiatialize,
		Show_RebootCounter,
		Show_Counter,
		Dialing,
		Dialing_Dots,
		Connected,
		Disable_HUD
	}

	void Awake() {
		// Each new HUD that wakes replaces the previous one as the shared instance.
		instance = this;
	}

	void Start()
	{
		DisableHUD();

	}

	void DisableHUD()
	{
		BackgroundSprite.enabled = 
		connetionterminatedBG.enabled = 
		connetionterminated.enabled = 
		timer.enabled = 
		rebootLabel.enabled = 
		dialingLabel.enabled = 
		connectedLabel.enabled = 
		false;
	}
	void SwitchState(State newState)
	{

	}

	// Update is called once per frame
	void Update () {
	
	}
	public IEnumerator RebootTimer()
	{
		yield return new WaitForSeconds(0.7F);
		BackgroundSprite.enabled = connetionterminatedBG.enabled = connetionterminated.enabled = true;
		_counter = maxSeconds;

		yield return new WaitForSeconds(1F);
		for(int i = 0; i < NetworkViewLayout.instance.listNetworkNodes.Count; i++)
		{
			// A node that throws is logged and skipped, so the remaining nodes still reset.
			try {
				NetworkViewLayout.instance.listNetworkNodes[i].ResetStatus();
			}catch(System.Exception e) {
				Debug.LogError("ERROR reseting networkview nodekbeikbekbe: "+NetworkViewLayout.instance.listNetworkNodes[i].gameObject.name+" "+e);
				continue;
			}
		}
		timer.enabled = rebootLabel.enabled = 
			true;

		timer.text = _counter.ToString();
		// With maxSeconds at 3 the label reads 3, 2, 1, 0, one second apart.
		while(_counter > 0)
		{
			yield return new WaitForSeconds(1F);
			_counter--;
			timer.text = _counter.ToString();
			MiscUtils.RegisterWhileLoop(this);
		}

			if(OnBeginDialup != null)
				OnBeginDialup(this);

			timer.text = string.Empty;
			dialingLabel.enabled = true;
			dialingLabel.text = LocalizationGUI.instance.Localized_Data["DialingHost"];
			dialingLabel.text += " [IP: "+NetworkViewLayout.instance.HomeNode.GetComponent<NetworkViewIPAddress>().ipAddress+"] ";
			// Integer Random.Range excludes the maximum, so 100 to 119 dots are added at 0.04 s
			// each, about 4 to 4.8 seconds.
			int maxDot = Random.Range(100, 120);
			for(int i = 0 ; i < maxDot; i++)
			{
				yield return new WaitForSeconds(0.04F);
				dialingLabel.text += ". ";
			}

		yield return new WaitForSeconds(1F);
		dialingLabel.text += LocalizationGUI.instance.Localized_Data["Connected_Done"];
	}
	
	public void FinishRebootingHacker()
	{
		Debug.Log("FinishRebootingHacker");
		DisableHUD();
		NetworkViewLayout.instance.PlaceOnIntialHomeNode();
		NetworkViewLogic.instance.DoneRebooting();

		if(OnEndDialup != null)
			OnEndDialup(this);
	}

	/// <summary>
	/// Subscribers receive this HUD, and the null checks let either event stay unset.
	/// </summary>
	public System.Action<RebootingNetViewHUD> OnBeginDialup;
	public System.Action<RebootingNetViewHUD> OnEndDialup;
}
