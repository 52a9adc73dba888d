/*
 * Turns a stash spot on the hacker's map into a place where the selected local asset, ammo or a
 * health kit, is dropped into the world. Awake subscribes to the HackerController's selection and
 * use events, which switch the icon sprite and the info panel between active and inactive.
 * ClickMapIcon checks that stock is left for the selected type, spawns the matching networked
 * prefab, plays its sound, reports analytics and consumes the asset. A spawn marks the spot
 * Depleted on all clients. That state is resent to players who join later and is restored from
 * save data.
 */
using UnityEngine;
using System.Text;

public class DeadDropLogic : SetMapIcon, ISaveGenericGuidBased
{
    /// <summary>
    /// Shown while ammo or a health kit is selected; the other paths switch to the inactive
    /// variant.
    /// </summary>
    private const string spriteName = "IconStashSpot";

    /// <summary>
    /// Resource paths passed to PhotonNetwork.Instantiate; SpawnOnServer accepts only these two
    /// values.
    /// </summary>
    public const string pathAmmoDeadDrop = "Spawners/AmmoDeadDrop";
    public const string pathHealthDeadDrop = "Spawners/HealthDeadDrop";
    public enum SavedData
    {
        guid,
        isDepleted
    }

    HackerController hackerController;

    /// <summary>
    /// Set only by the Depleted RPC and by LoadData. It is saved and resent to players who join
    /// later.
    /// </summary>
    public bool isDepleted;

    [SerializeField]
    private SECTR_AudioCue _spawnAmmoSound;
    [SerializeField]
    private SECTR_AudioCue _spawnHealthSound;

    protected override void Awake()
    {
        base.Awake();

        // Needs an object tagged Hacker that carries a HackerController in the scene when this
        // wakes.
        hackerController = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackerController>();

        hackerController.LocalAssetSelected += SelectedLocalAsset;
        hackerController.UsedSelectedAsset += UsedSelectedAsset;
    }

    /// <summary>
    /// Runs after any asset is used, so every stash icon dims once the controller reports no dead
    /// drops left, not just the clicked one.
    /// </summary>
    void UsedSelectedAsset()
    {
        if (!hackerController.HasDeadDropsLeft)
        {
            normalMarkerSprite.spriteName = "IconStashSpotInactive";
        }
    }
    protected override void Start()
    {
        base.Start();

        // Set to normal marker
        currentMarker = normalMarker;
        
        // Open the deadrop slot. When the bool get in -> if is not open just show the info about deadrop.
        SelectedLocalAsset(LocalAssetType.None);
    }

    /// <summary>
    /// Ammo and HealthKit open the panel and show the active sprite; None and any other type hide
    /// the panel and show the inactive sprite.
    /// </summary>
    private void SelectedLocalAsset(LocalAssetType type)
    {
        switch (type)
        {
            case LocalAssetType.Ammo:
            case LocalAssetType.HealthKit:
                nguiPanel.SetActive(true);
                normalMarkerSprite.spriteName = spriteName;
                break;
            default:
                nguiPanel.SetActive(false);
                normalMarkerSprite.spriteName = "IconStashSpotInactive";
                break;
        }
    }

    public override void ClickEvent()
    {
        base.ClickEvent();
    }

    public override void ClickMapIcon()
    {
        // First check if local asset is available
        if (IsLocalAssetAvailable())
        {
            // IsLocalAssetAvailable has already ruled out every type except Ammo and HealthKit, so
            // one of these two cases runs.
            switch (hackerController.SelectedLocalAsssetType)
            {
                case LocalAssetType.Ammo:
                    SpawnDeadDrop(pathAmmoDeadDrop);

                    JallaTec.Factory.New(_spawnAmmoSound,new Vector3(), null)
                                        .SetAudioBus(AudioBusManager.GetMCSFXBus()).InstantiateAndPlay();
                    break;
                case LocalAssetType.HealthKit:
                    SpawnDeadDrop(pathHealthDeadDrop);

                    JallaTec.Factory.New(_spawnHealthSound, new Vector3(), null).SetAudioBus(AudioBusManager.GetMCSFXBus()).InstantiateAndPlay();
                    break;
            }
            // The type name, such as Ammo, is read here before UseSelectedLocalAsset is called.
            Analytics.ClandestineAnalytics.SendOneShotEvent(Analytics.AnalyticsEvent.HackerDrop, hackerController.SelectedLocalAsssetType.ToString());

            hackerController.UseSelectedLocalAsset();
        }
    }


    //Static call to spawn whatever
    //No need to call with a mission object so can be called in thing like talkable end
    public static void SpawnAmmo(Vector3 pos)
    {
        SpawnDeadDrop(pathAmmoDeadDrop, pos);
    }
    public static void SpawnHealth(Vector3 pos)
    {
        SpawnDeadDrop(pathHealthDeadDrop, pos);
    }

    /// <summary>
    /// Networked instantiate in group 0 with no rotation. It needs no stash spot, which is how the
    /// static SpawnAmmo and SpawnHealth helpers use it.
    /// </summary>
    public static void SpawnDeadDrop(string pathDeadrop, Vector3 pos)
    {
		PhotonNetwork.Instantiate(pathDeadrop, pos, Quaternion.identity, 0);
    }

    /// <summary>
    /// The item is placed at the parent's position. In single player it spawns directly. In
    /// multiplayer, a client or the only player in coop asks the master client through
    /// SpawnOnServer; otherwise it spawns directly. Every path then broadcasts Depleted and raises
    /// the Steam pickup stat when Steam achievements are available.
    /// </summary>
    private void SpawnDeadDrop(string pathDeadrop)
    {
		if (GameInfo.IsSingle())
		{
			// Spawn the medkit or ammo
			SpawnDeadDrop(pathDeadrop, transform.parent.position);
		}
		else if (GameInfo.IsMulti())
		{
			// In multiplayer the spawn is requested from the master client through SpawnOnServer,
			// or made directly when this is the master client, placing the item at the spot.
			if (GameInfo.isClient || GameInfo.IsOnlyPlayerInCoop)
			{
                Debug.Log("Calling RPC from client for spawninig item: " + pathDeadrop);
				photonView.RPC("SpawnOnServer", PhotonTargets.MasterClient, pathDeadrop);
			}
			else
			{
				SpawnDeadDrop(pathDeadrop, transform.parent.position);
			}
		}
		
		// Sent to all clients, this one included, whichever branch ran above, so the icon is
		// hidden everywhere.
		photonView.RPC("Depleted", PhotonTargets.All);
		
		SteamStatsAndAchievements steamAchievements = GameAchievements.SteamAchievements();
		// The Unity object check skips the stat when no SteamStatsAndAchievements is available.
		if (steamAchievements)
		{
			steamAchievements.IncreasePickupsSpawnedStat();
		}
    }

    /// <summary>
    /// Runs on the master client. The path is checked against the two known constants, so a request
    /// cannot spawn any other resource.
    /// </summary>
    [RPC]
    private void SpawnOnServer(string pathDeadrop)
    {
        if (pathDeadrop != pathAmmoDeadDrop && pathDeadrop != pathHealthDeadDrop)
        {
            Debug.LogWarning("Ignoring spawn request for unknown item: " + pathDeadrop);
            return;
        }

        Debug.Log("Spanning item: " + pathDeadrop);
        SpawnDeadDrop(pathDeadrop, transform.parent.position);
    }

    // Deadrop
    [RPC]
    private void Depleted()
    {
        // Removes the icon sprite and turns off its collider on this client.
        isDepleted = true;
        // Disable the sprite from prefab and the collider.
        normalMarkerSprite.enabled = false;
        normalMarkerSprite.collider.enabled = false;
    }
    
    /// <summary>
    /// Ammo and HealthKit need a count above zero; any other selection, including None, reports
    /// nothing available.
    /// </summary>
    private bool IsLocalAssetAvailable()
    {
        switch (hackerController.SelectedLocalAsssetType)
        {
            case LocalAssetType.Ammo:
                return hackerController.AvailableAmmo > 0;
            case LocalAssetType.HealthKit:
                return hackerController.AvailableHealthKit > 0;
            default:
                return false;
        }
    }

    /// <summary>
    /// Resets any rotation passed down from the animated parent. It runs every frame because the
    /// animator can rotate it again.
    /// </summary>
    void Update()
    {
        // Because parent move by animator...
        if (transform.rotation != Quaternion.identity)
            transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// A player who joins after the drop gets Depleted sent directly, because RPCs sent to All are
    /// not replayed for later joiners.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if(isDepleted)
            photonView.RPC("Depleted", newPlayer);
    }

    /// <summary>
    /// Writes only the isDepleted flag under its enum name; LoadData reads it back with the same
    /// key.
    /// </summary>
    public StringBuilder GetSaveData()
    {
		StringBuilder saveList = new StringBuilder();
		SaveSerialization.Append(ref saveList, (SavedData.isDepleted.ToString()), isDepleted);

        return saveList;
    }

    public void LoadData(SaveDictionary infoIO, GameVersion version)
    {
        // bool.Parse accepts True or False in any letter case and throws FormatException on
        // anything else.
        isDepleted = bool.Parse(infoIO[SavedData.isDepleted.ToString()]);
		
		// Broadcasts, so every client hides the icon after a load, not just this one.
		if(isDepleted)
		{
			photonView.RPC("Depleted", PhotonTargets.All);
		}
    }
}
