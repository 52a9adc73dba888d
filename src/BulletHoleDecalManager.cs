/*
 * Places bullet-hole decals as prefab instances at hit points, choosing a texture tile from the
 * surface material, and repeats each hit on other clients over Photon. Instances sit in a FIFO
 * queue, and once it holds MaxBulletHoles the oldest is destroyed before a new one is made. A call
 * on the view's owner sends the raw hit through an RPC whose handler calls SpawnBulletHole again
 * without a hit transform. On the receivers photonView.isMine is false, so they do not send it on.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletHoleDecalManager : Photon.MonoBehaviour
{
    public GameObject BulletHolePrefab;
    /// <summary>
    /// Created in Awake with MaxBulletHoles as its capacity; the head is always the oldest hole.
    /// </summary>
    private Queue<GameObject> bulletHoleDecals;
    public int MaxBulletHoles = 50;
    public float ZOffset = 0.03f;
    public float Scale = 0.05f;

    void Awake()
    {
        bulletHoleDecals = new Queue<GameObject>(MaxBulletHoles);
    }

    public void SpawnBulletHole(string tagRoot, Vector3 point, Vector3 normal, ObjectProperties.MaterialTypes matType, Transform hitTransform = null)
    {
		string tag = tagRoot;
		// No hole is made for these tags, but the RPC block below still runs for them.
		if (tag.Equals("AI") || tag.Equals("Player")) 
        {
			// Don't spawn a bullet hole if it hits the player or an ai.
        } 
        else 
        {
			if (this.bulletHoleDecals.Count >= this.MaxBulletHoles)
			{
				GameObject bulletHoleDecalToBeDestroyed = this.bulletHoleDecals.Dequeue();
				Destroy(bulletHoleDecalToBeDestroyed);
			}
            GameObject decalGameObject =  Instantiate(BulletHolePrefab) as GameObject;
            // ZOffset lifts the decal off the surface, and setting forward to the normal lines the
            // decal's forward axis up with the surface.
            decalGameObject.transform.position = point + normal * ZOffset;
            decalGameObject.transform.forward = normal;
            decalGameObject.transform.localScale = Vector3.one * Scale;

			// Parenting makes the hole follow the hit object; holes spawned through the RPC are
			// never parented.
			if(hitTransform != null)
			{
				decalGameObject.transform.parent = hitTransform;
			}

            Vector2 TextureOffset = GetTextureOffset(matType);
            // Reading renderer.material gives this instance its own material copy, so its offset
            // doesn't change other holes.
            decalGameObject.renderer.material.SetTextureOffset("_MainTex", TextureOffset);

            bulletHoleDecals.Enqueue(decalGameObject);
        }

		if(photonView.isMine && GameInfo.IsMulti())
		{
			// The material type is sent as an int, and SpawnBulletHoleNetwork casts it back.
			photonView.RPC("SpawnBulletHoleNetwork", PhotonTargets.Others, tagRoot, point, normal, (int)matType);
		}
    }

	[RPC]
	void SpawnBulletHoleNetwork(string tagPar, Vector3 point, Vector3 normal, int matTypeInt)
	{
		ObjectProperties.MaterialTypes matType = (ObjectProperties.MaterialTypes)matTypeInt;
		SpawnBulletHole(tagPar, point, normal, matType);
	}

    /// <summary>
    /// Any type without its own branch uses the plaster tiles.
    /// </summary>
    Vector2 GetTextureOffset(ObjectProperties.MaterialTypes matType)
    {
        if (matType == ObjectProperties.MaterialTypes.Plaster)
        {
            return GetPlasterOffset();
        }
        else if (matType == ObjectProperties.MaterialTypes.Wood)
        {
            return GetWoodOffset();
        }
        else if (matType == ObjectProperties.MaterialTypes.Metal)
        {
            return GetMetalOffset();
        }
        else if (matType == ObjectProperties.MaterialTypes.Glass)
        {
            return GetGlassOffset();
        }
        else
        {
            return GetPlasterOffset();
        }
    }

    Vector2 GetPlasterOffset()
    {
        // Each GetRandom01 is 0 or 1, so this picks one of four quarter-size tiles: x is 0 or
        // 0.25, and y is 0.5 or 0.75.
        return new Vector2(0.25f * GetRandom01(), 0.5f + 0.25f * GetRandom01());
    }
    Vector2 GetWoodOffset()
    {
        return new Vector2(0.5f + 0.25f * GetRandom01(), 0.5f + 0.25f * GetRandom01());
    }
    Vector2 GetMetalOffset()
    {
        return new Vector2(0.25f * GetRandom01(), 0.25f * GetRandom01());
    }
    Vector2 GetGlassOffset()
    {
        return new Vector2(0.5f + 0.25f * GetRandom01(), 0.25f * GetRandom01());
    }

    private float GetRandom01()
    {
        // Rounding a uniform 0..1 value turns it into 0 or 1.
        float random01 = Mathf.Round(Random.Range(0.0f, 1.0f));
        return random01;
    }
}
