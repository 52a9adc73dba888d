/*
 * Holds the address that DisconnectNetworkNode reads; AttackToIPAddress has an empty body.
 */
using UnityEngine;

public class IPAttack : MonoBehaviour {
	public string address;

	public void AttackToIPAddress(string address) {
	}
}
