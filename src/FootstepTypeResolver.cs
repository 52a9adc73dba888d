/*
 * Chooses the footstep surface just before each sound event plays. It casts a ray down from one
 * unit above the character and activates a sound event layer named Hard, Soft, Metal, Dirt or Wood
 * on the SoundEventPlayer. An ObjectProperties component on the hit collider decides the surface
 * directly. On a terrain, the dominant splat texture at the character's position is mapped through
 * the level's TerrainSurfaceMapping, falling back to Dirt. A miss, or a collider with neither
 * component, gives Hard.
 */
using System;
using UnityEngine;


public class FootstepTypeResolver : MonoBehaviour
{
    private static class Surface
    {
        public const string Hard = "Hard";
        public const string Soft = "Soft";
        public const string Metal = "Metal";
        public const string Dirt = "Dirt";
        public const string Wood = "Wood";
    }

    private Audio.SoundEventPlayer _soundEventPlayer;
	private float _lastTimestamp = 0.0f;

    private void Awake()
    {
        _soundEventPlayer = GetComponent<Audio.SoundEventPlayer>();
        _soundEventPlayer.OnSoundEventWillPlayEvent += OnSoundEventWillPlayEvent;
    }

    private void OnSoundEventWillPlayEvent(String id)
    {
        ResolveLayer();
    }

    private void ResolveLayer()
    {
		// The surface is resolved at most once per 0.19 seconds of level time; in between, no
		// layer is activated.
		if (Time.timeSinceLevelLoad - _lastTimestamp < 0.19f)
		{
			return;
		}

        if (_soundEventPlayer == null)
            return;

        string surface = Surface.Hard;
        RaycastHit hit;
        // Starting one unit up and reaching 2.5 units, the ray finds ground down to 1.5 units
        // below the character's position.
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2.5f, GameLayer.PlayerCollisionLayerMask))
        {
            ObjectProperties obj = hit.collider.GetComponent<ObjectProperties>();
            
            if (obj != null)
            {
                surface = SurfaceTypeEnumToString(obj.surfaceType);
            }
            else
            {
				Terrain terrain = hit.collider.GetComponent<Terrain>();
				if (terrain)
                {
					if (InfoLevel.instance != null)
	                {
						if (InfoLevel.instance.TerrainSurfaceMapping != null)
						{
							var layers = InfoLevel.instance.TerrainSurfaceMapping.Layers;
							var textureIndex = GetDominantTextureInTerrainAtPosition(terrain, transform.position);
							// The texture index is a terrain layer number, so terrains with more
							// layers than the mapping lists fall back to Dirt.
							if (textureIndex < layers.Length)
							{
								surface = SurfaceTypeEnumToString(layers[textureIndex]);
							}
							else
							{
								surface = Surface.Dirt;
							}
						}
						else
						{
							surface = Surface.Dirt;
						}
	                }
	                else
	                {
	                    surface = Surface.Dirt;
	                }
                }
            }
        }
        _soundEventPlayer.ActivateSoundEventLayer(surface);
		_lastTimestamp = Time.timeSinceLevelLoad;
    }

    private static String SurfaceTypeEnumToString(ObjectProperties.SurfaceTypes surfaceType)
    {
        switch (surfaceType)
        {
            case ObjectProperties.SurfaceTypes.None: return Surface.Hard;
            case ObjectProperties.SurfaceTypes.Hard: return Surface.Hard;
            case ObjectProperties.SurfaceTypes.Soft: return Surface.Soft;
            case ObjectProperties.SurfaceTypes.Metal: return Surface.Metal;
            case ObjectProperties.SurfaceTypes.Dirt: return Surface.Dirt;
            case ObjectProperties.SurfaceTypes.Wood: return Surface.Wood;
            default:return Surface.Hard;
        }
    }
        
    private static int GetDominantTextureInTerrainAtPosition(Terrain terrain, Vector3 position)
    {
        float[] mix = GetTextureMix(terrain, position);

		var maxMix = 0f;
		var texture = 0;

		for(var i = 0; i < mix.Length; i++)
		{
			// Using strictly greater keeps the first of equal weights, and an all-zero mix returns
			// index 0.
			if (mix[i] > maxMix)
			{
				texture = i;
				maxMix = mix[i];
			}
		}
		return texture;
    }


    private static float[] GetTextureMix(Terrain terrain, Vector3 worldPos)
    {
        TerrainData terrainData = terrain.terrainData;
        Vector3 terrainPos = terrain.transform.position;

        // Normalizes the offset into the terrain and scales it to alphamap cells, truncating. For
        // example, a terrain at x 0 with size 1000 and width 512 gives 0.25 × 512 = cell 128 for
        // world x 250.
        int mapX = (int)(((worldPos.x - terrainPos.x) / terrainData.size.x) * terrainData.alphamapWidth);
        int mapZ = (int)(((worldPos.z - terrainPos.z) / terrainData.size.z) * terrainData.alphamapHeight);

        var splatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);

        // GetAlphamaps returns [height, width, layers], so the upper bound of dimension 2 plus one
        // is the layer count for the single sampled cell.
        var cellMix = new float[splatmapData.GetUpperBound(2) + 1];

        for (int n = 0; n < cellMix.Length; n++)
        {
            cellMix[n] = splatmapData[0, 0, n];
        }
        return cellMix;
    }
}
