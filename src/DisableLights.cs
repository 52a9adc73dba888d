/*
 * Scales back the shadows of small lights by their distance from the viewer. Awake collects the
 * scene's Light components, including inactive ones, and records each light's original shadow
 * type, shadow strength and intensity in a LightInformation entry. Each Update measures the
 * squared distance from the camera, or from the player avatar when no camera is set, to each
 * light. It then turns the light's shadows off, restores them, or lerps their strength across the
 * band given by shadowCastDist. OnDisable turns every light on and puts back its recorded shadow
 * settings.
 */
using System;
using System.Linq;
using UnityEngine;


public class DisableLights : MonoBehaviour
{
    /// <summary>
    /// Per-light snapshot made in Awake. OnDisable and the near branch of Update restore
    /// origShadowType and originalShadowStrength from it.
    /// </summary>
    [Serializable]
    public class LightInformation
    {
        public Light light;
        public Vector3 lastKnownPosition;
        public float lastKnownRange;
        public Vector3[] boundPoints;
        public LightShadows origShadowType;

        public float originalShadowStrength = 0;
        public float originalIntensity = 0;
    }

    /// <summary>
    /// Index-aligned with the lights gathered in Awake; Update and OnDisable both loop over it.
    /// </summary>
    private LightInformation[] lightInfo;
	
	public Camera cam;

    /// <summary>
    /// Reset at the start of each Update and counted up as lights are classified. Lights whose
    /// original shadow type is None add to none of these counters.
    /// </summary>
    public int disabledLights = 0;
    public int skippedLights = 0;
    public int lightsWithDisabledShadows = 0;
    public int lightsWithEnabledShadows = 0;
    public int lightsWithAdjustedShadows = 0;

    /// <summary>
    /// Counted once in Awake and, unlike the counters above, never reset.
    /// </summary>
    public int originalNumberOfLightsWithNoShadows = 0;
    public int lightCount = 0;
    
    // x is when they start to gradually disable
    public Vector2 shadowCastDist = new Vector2(30f, 40f);
    /// <summary>
    /// Any light with a range above this is left untouched each frame and only added to
    /// skippedLights.
    /// </summary>
    public float rangeLimit = 5;

	// Use this for initialization
	void Awake ()
    {
		// FindObjectsOfTypeAll also returns inactive lights and lights on loaded assets, not only
		// active scene objects; lights on loaded prefabs are filtered out so assets are never changed.
		Light[] sceneLights = UnityEngine.Resources.FindObjectsOfTypeAll<Light>().Where(l => IsSceneObject(l.transform)).ToArray();
		lightCount = sceneLights.Length;
		lightInfo = new LightInformation[sceneLights.Length];

		for(int i = 0; i < sceneLights.Length; i++)
        {
            LightInformation li = new LightInformation();

            li.light = sceneLights[i];
            li.originalShadowStrength = sceneLights[i].shadowStrength;
            li.origShadowType = sceneLights[i].shadows;
            li.originalIntensity = sceneLights[i].intensity;

            if(li.origShadowType == LightShadows.None)
            {
                originalNumberOfLightsWithNoShadows++;
            }

            // Stores the light's position, its range and the eight corners of the cube around it
            // as they are at Awake.
            RecalculateLightInformation(ref li, sceneLights[i]);

            lightInfo[i] = li;
		}
	}

    /// <summary>
    /// A loaded prefab is never active in the hierarchy; a scene object is, unless it or a parent
    /// is switched off.
    /// </summary>
    static bool IsSceneObject(Transform t)
    {
        if (t.gameObject.activeInHierarchy)
            return true;
        // An inactive object still counts as part of the scene when it or some ancestor has
        // activeSelf false. If every object up to the root is activeSelf yet the object is not
        // active in the hierarchy, it is treated as a loaded asset.
        for (; t != null; t = t.parent)
        {
            if (!t.gameObject.activeSelf)
                return true;
        }
        return false;
    }

    void OnDisable()
    {
        for(int i = 0; i < lightInfo.Length; i++)
        {
            // Re-enables every light, including ones Update never touched, and restores the
            // recorded shadow type and strength.
            lightInfo[i].light.enabled = true;
            lightInfo[i].light.shadows = lightInfo[i].origShadowType;
            lightInfo[i].light.shadowStrength = lightInfo[i].originalShadowStrength;
        }

    }

    void RecalculateLightInformation(ref LightInformation li, Light light)
    {
        // Overwrites the lastKnown values and bound points with the light's current state.
        li.lastKnownPosition = light.transform.position;
        li.lastKnownRange = light.range;
        li.boundPoints = CalculateBoundPoints(light.transform.position, light.range);
    }

    /// <summary>
    /// Size of shadow degrades between shadowcastdist.x and shadowcastdist.y
    /// </summary>
    //
    //
    //                Shadows Disabled                Shadow Degradation                Shadows Enabled        
    //      |<---------------------------------|---------------------------->|------------------------------>|
    //      |                                30                            40                              .
    //      |                                |                             |                               .
    //      |                                |                             |                               .
    //      |                                |                             |                               .
    //      |                                |                             |                               .
    // Agent Camera                            |                             |                               .
    //                                       Start                         End                             Inf
    //
    void Update()
    {
        //boundpoints at each light only needs to be recalculated when they change position or range, the calculation is expensive
        disabledLights = 0;
        // These counters, like disabledLights above, describe only the current frame.
        skippedLights = 0;
        lightsWithDisabledShadows = 0;
        lightsWithEnabledShadows = 0;
        lightsWithAdjustedShadows = 0;


		Vector3 screenPosition;

		// With no camera assigned, the avatar's position is used instead. If the agent camera or
		// the avatar is missing, the frame is skipped and every light keeps what the previous
		// frame set.
		if (cam == null)
		{
			//possible hmd glitch
			GameObject agentcam = GameInfoHelper.GetAgentCamera();
			if (agentcam == null || GameInfoHelper.GetMyAvatar() == null)
				return;

			screenPosition = GameInfoHelper.GetMyAvatar().transform.position;
		}
		else
		{
			screenPosition = cam.transform.position;
		}

		// Thresholds are squared so they can be compared with sqrMagnitude without a square root.
		// With the default (30, 40) they are 900 and 1600.
		float shadowCastDistStart = shadowCastDist.x * shadowCastDist.x;
		float shadowCastDistEnd = shadowCastDist.y * shadowCastDist.y;
		
		for (int i = 0; i < lightInfo.Length; i++)
        {

			
			// The range check comes first, so a large light is counted as skipped even when it has
			// no shadows.
			if(lightInfo[i].light.range > rangeLimit)
            {
                //Skip lights with radius larger than rangeLimit
                skippedLights++;
            }
            else if (lightInfo[i].origShadowType == LightShadows.None)
            {
                //dont bother with lights that have no actual shadows
                continue;
            }
			else
			{
				float halfRange = lightInfo[i].light.range / 2f;
				float squaredHalfRange = halfRange * halfRange;

				float distanceToLight = (screenPosition - lightInfo[i].light.transform.position).sqrMagnitude;

				// Beyond the far distance (40 units by default), shadows are switched off but
				// shadowStrength is left as it was.
				if(distanceToLight > shadowCastDistEnd)
				{
					//disable shadows
					lightInfo[i].light.shadows = LightShadows.None;
					lightsWithDisabledShadows++;
				}
				else if(distanceToLight < shadowCastDistStart)
				{
					// Inside the near distance, both the original shadow type and the full
					// original strength come back.
					lightInfo[i].light.shadows = lightInfo[i].origShadowType;
					lightInfo[i].light.shadowStrength = lightInfo[i].originalShadowStrength;
					lightsWithEnabledShadows++;
				}
				else
				{
					//0 means fully disabled, 1 means fully enabled
					lightInfo[i].light.shadows = lightInfo[i].origShadowType;
					
					// Linear in squared distance, not distance. At 35 units, 1225 gives 1 - (1225
					// - 900) / 700 ≈ 0.536, so an original strength of 1 becomes about 0.54.
					float shadowAdjuster = 1 - (distanceToLight - shadowCastDistStart) / (shadowCastDistEnd - shadowCastDistStart);

					lightInfo[i].light.shadowStrength = Mathf.Lerp(0f , lightInfo[i].originalShadowStrength, shadowAdjuster);

					lightsWithAdjustedShadows++;
				}
				
            }

        }
    }

    /// <summary>
    /// Axis-aligned cube test with inclusive bounds, so points in the cube's corners beyond the
    /// sphere of that radius also count.
    /// </summary>
    public bool IsWithinLight(Vector3 lightCentre, float radius, Vector3 point)
    {
        bool xbound = point.x >= lightCentre.x - radius && point.x <= lightCentre.x + radius;
        bool ybound = point.y >= lightCentre.y - radius && point.y <= lightCentre.y + radius;
        bool zbound = point.z >= lightCentre.z - radius && point.z <= lightCentre.z + radius;

        return xbound && ybound && zbound;
    }

    /// <summary>
    /// Returns the eight corners of the cube of half-width radius around origin. For example,
    /// origin (0, 0, 0) with radius 2 gives every (±2, ±2, ±2).
    /// </summary>
    public Vector3[] CalculateBoundPoints(Vector3 origin, float radius)
    {
        Vector3[] boundPoints = new Vector3[8];
        
        boundPoints[0] = origin + new Vector3(radius, radius, -radius);
        boundPoints[1] = origin + new Vector3(-radius, radius, -radius);

        boundPoints[2] = origin + new Vector3(radius, radius, radius);
        boundPoints[3] = origin + new Vector3(-radius, radius, radius);

        boundPoints[4] = origin + new Vector3(radius, -radius, -radius);
        boundPoints[5] = origin + new Vector3(-radius, -radius, -radius);

        boundPoints[6] = origin + new Vector3(radius, -radius, radius);
        boundPoints[7] = origin + new Vector3(-radius, -radius, radius);

        return boundPoints;
    }
	
}
