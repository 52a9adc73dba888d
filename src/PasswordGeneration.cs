/*
 * Gives network buttons a random IP address and password. IPAddressGeneration copies the icon type
 * onto the button's NetworkViewIPAddress, builds four random octets and returns that component and
 * the button's NetworkViewIconInfo, which GeneratePassword then fills. GenerateDoorPassword stops
 * after assigning the address.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net;

public class PasswordGeneration : MonoBehaviour {

	public void GeneratePassword(NetworkViewIcon icon, GameObject button)
	{
		// Without a NetworkViewIPAddress the button is left untouched.
		if(button.GetComponent<NetworkViewIPAddress>()!= null) {
			NetworkViewIPAddress networkviewIPAddress;
			NetworkViewIconInfo node;
			IPAddressGeneration(icon, button, out networkviewIPAddress, out node);

			int ran = Random.Range(1,250);
			string algo = PasswordAlgorithm();
			if(ran < 2) {
				node.passwordStrength = 16;
				networkviewIPAddress.password = algo;
			}
			else if(ran < 4)
			{
				node.passwordStrength = 16;
				networkviewIPAddress.password = algo;
			}
			else if(ran < 6)
			{
				node.passwordStrength = 16;
				networkviewIPAddress.password = algo;
			}
			else {
				node.passwordStrength = 16;
				networkviewIPAddress.password = algo;
			}
						
		}
	}

	public void GenerateDoorPassword(NetworkViewIcon icon, GameObject button)
	{
		if(button.GetComponent<NetworkViewIPAddress>()!= null) {
			NetworkViewIPAddress networkviewIPAddress;
			NetworkViewIconInfo node;
			IPAddressGeneration(icon, button, out networkviewIPAddress, out node);
		}
	}

	string PasswordAlgorithm(){
		int ran;
		ran = Random.Range(1,250);
		// Unity's integer Random.Range excludes its maximum, so ran is 1 to 249 and the middle
		// number 2 to 99; e.g. 37 and 120 give f372120WsC.
		return "f" + Random.Range(2,100).ToString() + "2" + ran.ToString() + "WsC";
	}

	void IPAddressGeneration(NetworkViewIcon icon, GameObject button, out NetworkViewIPAddress networkviewIPAddress, out NetworkViewIconInfo node)
	{
		int ranOne;
		int ranTwo;
		int ranThree;
		int ranFour;

		ranOne = Random.Range(1,250);
		ranTwo = Random.Range(1,250);
		ranThree = Random.Range(1,150);
		ranFour = Random.Range(1,50);

		button.GetComponent<NetworkViewIPAddress>().type = icon.type;
		string completenumber = ranOne.ToString() + "." + ranTwo.ToString() + "." + ranThree.ToString() + "." + ranFour.ToString();	
		string ip = IPAddress.Parse(completenumber).ToString();
		networkviewIPAddress = button.GetComponent<NetworkViewIPAddress>();
		// The out node is the button's NetworkViewIconInfo, so callers that write to it need that
		// component on the button.
		node = button.GetComponent<NetworkViewIconInfo>();
		networkviewIPAddress.ipAddress = ip;
	}

	public void CheckIPAddressDuplication(List<GameObject> buttonList)
	{
		Debug.LogError("Check unique ip address");
		foreach(GameObject b in buttonList)
		{
			b.GetComponent<NetworkViewIPAddress>();
		}
	}

	public void GenerateNewPassword(NetworkViewIconInfo node)
	{
		node.GetComponent<NetworkViewIPAddress>().password = PasswordAlgorithm();
	}
}
