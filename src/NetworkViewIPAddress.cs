/*
 * Data component giving a network node its ipAddress, password and icon type.
 */
using UnityEngine;

public class NetworkViewIPAddress : MonoBehaviour {
	
	public string ipAddress;
	public string password;
	public NetWorkViewTypeIcons type;
}
