/*
 * Maps objective ids to silhouettes and shows or hides them as objectives change. All entries are
 * compared by exact string equality, so one id can drive several silhouettes.
 */
using UnityEngine;

[System.Serializable]
public class SilhouetteRelation
{
	[SerializeField]
	public Silhouette silhouette;
	[SerializeField]
	public string objectiveId;
}

public class SilhouetteManager : MonoBehaviour 
{
	public static SilhouetteManager instance;
	
	public SilhouetteRelation[] silhouettes;
	
	void Awake()
	{
		instance = this;
	}
	
	public void SetSilhouettesActive(bool isActive)
	{
		for(int i = 0; i < silhouettes.Length; i++)
		{
			// Switches the silhouettes on or off at once, without any fade.
			silhouettes[i].silhouette.gameObject.SetActive(isActive);
		}
	}
	
	public void EnablePerObjective(string objectiveId)
	{
		for(int i = 0; i < silhouettes.Length; i++)
		{
			bool enable = silhouettes[i].objectiveId == objectiveId;
			
			if(!enable)
				continue;
			
			// The object is activated first because an inactive object gets no Update, so the fade
			// would never run.
			silhouettes[i].silhouette.gameObject.SetActive(true);
			silhouettes[i].silhouette.StartFadeIn();
		}
	}
	
	public void DisablePerObjective(string objectiveId)
	{
		for(int i = 0; i < silhouettes.Length; i++)
		{
			if(silhouettes[i].objectiveId != objectiveId)
				continue;
			
			// Only starts the fade-out. The silhouette deactivates itself once the fade reaches 0.
			silhouettes[i].silhouette.Disable ();
		}
	}
}
