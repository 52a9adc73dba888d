/*
 * Projects blood-splatter decals onto the readable mesh of the object a hit landed on, through the
 * Edelweiss decal system. Start instantiates the decals prefab once and builds the single
 * DecalsMesh and DecalsMeshCutter that every later spawn reuses. Each spawn adds a projector,
 * feeds the hit object's mesh into the decals mesh, cuts and offsets the geometry, and pushes the
 * result to the DS_Decals component. Projectors are kept oldest-first so a full list drops its
 * oldest before a new one is placed, and each placed splatter advances a UV rectangle index that
 * wraps.
 */
using System.Collections.Generic;
using UnityEngine;
using Edelweiss.DecalSystem;

public class BloodSplatterDecalManager : MonoBehaviour
{
    public GameObject bloodSplatterDecalsPrefab;
    public int maxBloodSplatters = 10;
    public float decalProjectorOffset = 0.01f;
    public Vector3 decalProjectorScale = new Vector3(1f, 0.02f, 1f);
    public float cullingAngle = 45f;
    public float meshOffset = 0.03f;
    
        /// <summary>
        /// Found in the instantiated prefab; if it is missing, Start returns before the mesh and
        /// cutter are created.
        /// </summary>
        private DS_Decals decals;
        private DecalsMesh decalsMesh;
        private DecalsMeshCutter decalsMeshCutter;
        /// <summary>
        /// Oldest first: index 0 is always the next one removed.
        /// </summary>
        private List<DecalProjector> decalProjectors = new List<DecalProjector>();
        /// <summary>
        /// Passed twice to each new projector, then advanced and wrapped by NextUVRectangleIndex.
        /// </summary>
        private int uvRectangleIndex = 0;


    void Start()
    {
        GameObject decalsGameObject = Instantiate(bloodSplatterDecalsPrefab) as GameObject;

        decals = decalsGameObject.GetComponentInChildren<DS_Decals>();
        if (decals == null)
        {
            Debug.LogError("The 'decalsPrefab' does not contain a 'DS_Decals' instance!");
            return;
        }


        decalsMesh = new DecalsMesh(decals);
        decalsMeshCutter = new DecalsMeshCutter();
    }

    public void SpawnBloodSplatter(Vector3 point, Vector3 normal, Transform transformHit, float scale)
    {
        // Example: with the default cap of 10 and 10 projectors held, the one at index 0 leaves
        // both the list and the decals mesh. This happens before the mesh checks below, so it
        // still happens when no new splatter ends up being placed.
        if (decalProjectors.Count >= maxBloodSplatters)
        {
            DecalProjector decalProjectorToBeDeleted = decalProjectors[0];
            decalProjectors.RemoveAt(0);
            decalsMesh.RemoveProjector(decalProjectorToBeDeleted);
        }

        // Moves the projector off the surface along the normal, by 0.01 units with the default
        // offset.
        Vector3 position = point + decalProjectorOffset * normal;
        // The projector looks into the surface along the negative normal, and a random yaw about
        // its local Y axis stops the splats from all lining up.
        Quaternion rotation = ProjectorRotationUtility.ProjectorRotation(-normal, Vector3.up);
        Quaternion randomRotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
        rotation *= randomRotation;

        // When both components exist, the MeshCollider's mesh takes priority over the
        // MeshFilter's.
        MeshCollider collider1 = transformHit.collider.GetComponent<MeshCollider>();
        MeshFilter collider2 = transformHit.collider.GetComponent<MeshFilter>();

        if (collider1 != null || collider2 != null)
        {

            Mesh sharedMesh = null;

            if (collider1 != null)
            {
                sharedMesh = collider1.sharedMesh;
            }
            else if (collider2 != null)
            {
                sharedMesh = collider2.sharedMesh;
            }

            // The mesh must be CPU-readable because its vertices are copied into the decals mesh
            // and cut.
            if (sharedMesh != null && sharedMesh.isReadable)
            {
                // The scale argument multiplies the whole scale vector, so a scale of 2 with the
                // default (1, 0.02, 1) gives (2, 0.04, 2).
                DecalProjector decalProjector = new DecalProjector(position, rotation, decalProjectorScale * scale, cullingAngle, meshOffset, uvRectangleIndex, uvRectangleIndex);
                decalProjectors.Add(decalProjector);
                decalsMesh.AddProjector(decalProjector);

                // These matrices let the decals mesh take the hit object's local-space mesh into
                // world space and back.
                Matrix4x4 worldToLocalMatrix = transformHit.worldToLocalMatrix;
                Matrix4x4 localToWorldMatrix = transformHit.localToWorldMatrix;

                decalsMesh.Add(sharedMesh, worldToLocalMatrix, localToWorldMatrix);
                // Cut first, then offset the active projector's vertices, and only then upload the
                // result to the renderer.
                decalsMeshCutter.CutDecalsPlanes(decalsMesh);

                decalsMesh.OffsetActiveProjectorVertices();
                decals.UpdateDecalsMeshes(decalsMesh);

                NextUVRectangleIndex();
            }
        }
    }
    
    private void NextUVRectangleIndex()
  	{
        this.uvRectangleIndex++;
		// With 4 UV rectangles the index runs 0, 1, 2, 3, and then returns to 0.
		if (this.uvRectangleIndex >= this.decals.CurrentUvRectangles.Length)
		{
			this.uvRectangleIndex = 0;
		}
	}
	
}
