/*
 * Spawns the briefing simulator across the Photon network and copies this client's GameInfo flag
 * list onto every other client.
 */
using UnityEngine;

public class BaseFlowManager : Photon.MonoBehaviour
{
    public GameObject briefingSimulatorPrefab;
    public GameObject xmlProcessorManagerPrefab;

    void Awake()
    {
        this.name = "BaseFlowManager";
    }

    public void StartBaseSetup()
    {
        //// Spawn Briefing Simulator
        GameObject _BriefingSim = PhotonNetwork.Instantiate("BriefingSimulator", Vector3.zero, Quaternion.identity, 0);

        GameObject transitionPreGame = GameObject.FindGameObjectWithTag("TransitionPreGame");
        if (transitionPreGame != null)
        {
        }
    }


    public void SendFlagDictionary()
    {
        // The clear goes out first and both RPCs are buffered, so a late joiner replays clear and
        // then each add in order, ending with the sender's list rather than a second copy appended
        // to its own.
        photonView.RPC("ClearFlagDictionary", PhotonTargets.OthersBuffered);
        Debug.LogError("GameInfo.flagDic.Count: " + GameInfo.flagDic.Count);
        for (int i = 0; i < GameInfo.flagDic.Count; i++)
        {
            photonView.RPC("SetFlagElement", PhotonTargets.OthersBuffered, GameInfo.flagDic[i].flagName, GameInfo.flagDic[i].flagValue);
        }
    }

    [RPC]
    public void SetFlagElement ( string flagName, int flagValue)
    {
        // Appends without checking for an existing name; only the clear that precedes it keeps
        // entries from repeating.
        GameInfo.flagDic.Add(new IntFlag(flagName, flagValue));
    }

    [RPC]
    public void ClearFlagDictionary ()
    {
        GameInfo.flagDic.Clear();
    }
}
