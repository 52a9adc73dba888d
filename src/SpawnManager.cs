/*
 * RPC handlers that fit a model to a networked character on each receiving client. SpawnCharacter
 * loads a prefab from Resources, parents it under the object with the given view ID, then calls
 * the animator, joint, head-look and hit-box setup for the new rig. AddSpawnController adds a
 * component to that object by type name. Both log a warning and return if the view no longer
 * exists.
 */
using UnityEngine;

public class SpawnManager : Photon.MonoBehaviour
{

	public static SpawnManager instance;

	void Awake()
	{
		instance = this;
	}

    [RPC]
    public void SpawnCharacter(int viewId, string modelName, bool female)
    {

        PhotonView pView = PhotonView.Find(viewId);

        if (pView == null)
        {
            Debug.LogWarning("SpawnCharacter was trying to spawn " + modelName + " with ID " + viewId + ", this might be ok if the character has already been destroyed by the masterclient, otherwise this is an error");
            return;
        }

        GameObject victim = pView.gameObject;

		GameObject prefab = Resources.Load(modelName, typeof(GameObject)) as GameObject;

        GameObject model = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

        // The model sits at the parent's origin with no rotation, so the character's placement
        // comes from the networked object.
        model.transform.parent = victim.transform;

        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;

		victim.name = prefab.name;

        AIAnimationController animationController = victim.GetComponent<AIAnimationController>();
        // These setup calls come after the parenting, so they run with the new model already under
        // the object.
        animationController.ReferenceAnimator();

        Joints joint = victim.GetComponent<Joints>();
        joint.ReferenceJoints();

        HeadLookController hLook = victim.GetComponent<HeadLookController>();
        hLook.PostSpawnInit();

        HitBoxCreator.GenerateHitBoxesForRig(victim.transform, false);

        //make male models a tad bigger:
        if (!female)
        {

            // Males are scaled to 1.1 on every axis; for females the existing scale is left as it
            // is.
            victim.transform.localScale = Vector3.one * 1.1f;
        }

        FloorZoneActor floorActor = victim.GetComponent<FloorZoneActor>();
        // A FloorZoneActor is added only when the object lacks one, so repeated calls don't stack
        // components.
        if (!floorActor)
        {
            floorActor = victim.AddComponent<FloorZoneActor>();
        }
    }

    [RPC]
    public void AddSpawnController(int viewId, string spawnControllerName)
    {
        PhotonView pView = PhotonView.Find(viewId);

        if (pView == null)
        {
            Debug.LogWarning("AddSpawnController was trying to spawn " + spawnControllerName + " with ID " + viewId + ", this might be ok if the character has already been destroyed by the masterclient, otherwise this is an error");
            return;
        }

        GameObject victim = pView.gameObject;

        victim.AddComponent(spawnControllerName);
    }


}
