// Stand-in for the Unity engine: scene components that only hold their values (LODGroup, OcclusionPortal, Terrain and TerrainData, InteractiveCloth).
namespace UnityEngine
{
	public class LODGroup : Component
	{
		public bool enabled = true;
	}

	public sealed class OcclusionPortal : Component
	{
		public bool open = true;
	}

	public sealed class TerrainData : Object
	{
		public Vector3 size = new Vector3(1000f, 600f, 1000f);
		public int alphamapWidth = 512;
		public int alphamapHeight = 512;

		// the weight of each splat texture over the cells: a terrain here is painted with one texture
		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			float[,,] maps = new float[height, width, 1];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					maps[j, i, 0] = 1f;
			return maps;
		}
	}

	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData;
	}

	public class InteractiveCloth : Component
	{
		// the simulated mesh: there is no simulation, so none
		public Mesh mesh
		{
			get { return null; }
		}
	}
}
