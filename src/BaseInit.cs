/*
 * Decides at scene start whether this client creates the networked BaseFlowManager. In single mode
 * it always does. In co-op and versus it does so only while it is the sole player in the room, and
 * then it also pushes the flag list before starting base setup.
 */
using UnityEngine;

public class BaseInit : Photon.MonoBehaviour
{
    public GameObject baseFlowManagerPrefab;


    // Use this for initialization
    void Start()
    {
        GameObject transitionPreGame = GameObject.FindGameObjectWithTag("TransitionPreGame");
        if (transitionPreGame != null)
        {
        }


        if (GameInfo.gameMode == GameMode.Single)
        {
            GameObject _basePrefab = PhotonNetwork.Instantiate("Base/BaseFlowManager", Vector3.zero, Quaternion.identity, 0);
            _basePrefab.GetComponent<BaseFlowManager>().StartBaseSetup();
        }

        else if (GameInfo.gameMode == GameMode.MultiCoop && PhotonNetwork.playerList.Length == 1)
        {
            // Later joiners skip this branch because playerList has more than one entry for them;
            // they receive the manager and its buffered flag RPCs from Photon instead.
            GameObject _basePrefab = PhotonNetwork.Instantiate("Base/BaseFlowManager", Vector3.zero, Quaternion.identity, 0);
            _basePrefab.GetComponent<BaseFlowManager>().SendFlagDictionary();
            _basePrefab.GetComponent<BaseFlowManager>().StartBaseSetup();
            Debug.LogError("Coop Base set up");
        }

        else if ( GameInfo.gameMode == GameMode.MultiVersus && PhotonNetwork.playerList.Length == 1)
        {
            GameObject _basePrefab = PhotonNetwork.Instantiate("Base/BaseFlowManager", Vector3.zero, Quaternion.identity, 0);
            _basePrefab.GetComponent<BaseFlowManager>().SendFlagDictionary();
            _basePrefab.GetComponent<BaseFlowManager>().StartBaseSetup();
            
        }
    }
}
