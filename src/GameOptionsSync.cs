/*
 * Shares the AdminSpeed difficulty option over Photon. When the value changes locally, at Start,
 * and when the master client sees a player join, its integer value is sent by RPC to the other
 * players. Each receiver stores it as MpValue, so clients read it through SettingDifficulty.Value.
 */
using UnityEngine;

public class GameOptionsSync : Photon.MonoBehaviour
{
	private void Start()
	{
		// Start sends the value on every peer that runs this component, not only on the master
		// client.
		GameOptions.instance.DifficultyOptions.AdminSpeed.ValueChanged += AdminSpeedOnValueChanged;
		
		// Called in case of reconnect.
		SyncAdminSpeedValue();
	}

	private void OnDestroy()
	{
		// The event lives on the GameOptions singleton, which outlives this component, so the
		// handler has to be removed here.
		GameOptions.instance.DifficultyOptions.AdminSpeed.ValueChanged -= AdminSpeedOnValueChanged;
	}

	private void AdminSpeedOnValueChanged(DifficultyLevel value)
	{
		SyncAdminSpeedValue();
	}

	private void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		if (!PhotonNetwork.isMasterClient) return;

		SyncAdminSpeedValue();
	}

	private void SyncAdminSpeedValue()
	{
		Debug.Log("Sync Admin Val");
		// The RPC is addressed by a string that must match the name SyncOptionValueInt exactly.
		photonView.RPC("SyncOptionValueInt", PhotonTargets.Others, GameOptions.instance.DifficultyOptions.AdminSpeed.Key, (int)GameOptions.instance.DifficultyOptions.AdminSpeed.Value);
	}

	[RPC]
	private void SyncOptionValueInt(string key, int value)
	{
		// Only AdminSpeed's key is handled; any other key is logged as an error and dropped.
		if (key == GameOptions.instance.DifficultyOptions.AdminSpeed.Key)
		{
			GameOptions.instance.DifficultyOptions.AdminSpeed.MpValue = (DifficultyLevel) value;
		}
		else
		{
			Debug.LogError("Uknown option value: " + key);
		}
	}
}
