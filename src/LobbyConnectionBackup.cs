/*
 * Holds lobby connection settings and state: server port, title, IP, passwords, the selected host,
 * and list layout values. No methods use them, and Awake is empty.
 */
using UnityEngine;

public class LobbyConnectionBackup : Photon.MonoBehaviour
{
	private float lastquickplayConnectionTime;

	private bool lastMSConnectionAttemptForcedNat;

	private bool serverPasswordProtected;

	public GameObject lobbyRPCManager;

	private bool useNat;

	private HostData selectedHost;

	private int selectedHostindex;

	/// <summary>
	/// Stays public for other code but is hidden from the Inspector.
	/// </summary>
	[HideInInspector]
	public string gameTypeName = "False_Flag";

	public GameObject gameFull;

	public GameObject passwordNeededPopup;

	private bool awaitingforClientToClickFullGame;

	public bool debug;

	private string errorMessage = string.Empty;

	/// <summary>
	/// Room for three remote endpoints. Ports and IPs are paired by array index.
	/// </summary>
	private int[] remotePort = new int[3];

	private string[] remoteIP = new string[3];

	public int serverPort = 25000;

	public string serverTitle = "ServerNoName";

	public string playerName = string.Empty;

	private string IPServer = "127.0.0.1";

	private float lastHostListRequest = -1000f;

	private GameObject passwordNeededPopUpGO;

	public int heightLANList = 200;

	private string passwordDirectConnect = string.Empty;

	private string serverName = "ServerDefaultName";

	private string passwordServer = string.Empty;

	private bool isLockedHidden;

	private bool isFullGamesHidden;

	public int offsetYListGames;

	public GameObject testInstantiateObject;

	private void Awake()
	{
	}
}
