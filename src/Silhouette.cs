/*
 * Fades a silhouette in, tracks it by the local avatar's distance and fades it out, driving a
 * "_Translucency" float on its own material. StartFadeIn and Disable only set the state, and
 * Update does the per-frame work. Nothing runs until the avatar can be found.
 */
using UnityEngine;

public class Silhouette : MonoBehaviour 
{
	private enum State
	{
		Normal,
		FadeIn,
		FadeOut,
	}

	public float FadeoutDistance = 0.25f;
	public float StartToFadeoutDistance = 5f;
	public bool ShowFadeoutGizmo = true;

	private float fadeTime = 0.5f;
	private State state;
	private Transform agentTransform;
	private Material material;
	private float range;
	
	private string materialChannel = "_Translucency";

	void Awake()
	{
		// The range is computed once here, so changing either distance after Awake does not change
		// the mapping.
		range = StartToFadeoutDistance - FadeoutDistance;
		material = renderer.material;
	}
	
	public void StartFadeIn()
	{
		material.SetFloat (materialChannel, 0);
		state = State.FadeIn;
	}
	
	public void Disable()
	{
		state = State.FadeOut;
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, FadeoutDistance);

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, StartToFadeoutDistance);
	}

	// Update is called once per frame
	void Update () 
	{
		if(agentTransform == null && !TryGetAgent())
			return;

		switch(state)
		{
		case State.FadeIn:
			FadeIn();
			break;

		case State.FadeOut:
			FadeOutAndDisable();
			break;

		case State.Normal:
			SetValueBasedOnDistance();
			break;
		}
	}
	
	private void FadeIn()
	{
		float fadeValue = material.GetFloat(materialChannel);
		// A rate of 1/fadeTime means a full 0 to 1 fade takes fadeTime seconds. At 0.5 s that is
		// about 2 units per second, or roughly 30 frames at 60 fps.
		fadeValue += 1/fadeTime * Time.deltaTime;
		
		if(fadeValue > 1)
		{
			fadeValue = 1;
		}
		
		material.SetFloat(materialChannel, fadeValue);
		
		if(fadeValue >= 1)
		{
			state = State.Normal;
		}
	}
	
	private void FadeOutAndDisable()
	{
		float fadeValue = material.GetFloat(materialChannel);
		fadeValue -= 1/fadeTime * Time.deltaTime;
		
		if(fadeValue < 0)
		{
			fadeValue = 0;
		}
		
		material.SetFloat(materialChannel, fadeValue);
		
		if(fadeValue <= 0)
		{
			// The state is reset so that reactivating the object later starts in distance mode
			// unless StartFadeIn is called.
			state = State.Normal;
			gameObject.SetActive(false);
		}
	}
	
	private void SetValueBasedOnDistance()
	{
		float newValue = GetValuePerDistance();
		// At or inside FadeoutDistance the value is 0 and the object deactivates itself.
		if(newValue <= 0)
		{
			gameObject.SetActive (false);
		}
		material.SetFloat(materialChannel, newValue);
	}

	private float GetValuePerDistance()
	{
		float distance = Vector3.Distance(agentTransform.position, transform.position);

		// The distance is clamped to [0.25, 5] and shifted. For example, a distance of 2.625 gives
		// 2.375 / 4.75 = 0.5, and any distance of 5 or more gives 1.
		float oldDistance = Mathf.Clamp(distance, FadeoutDistance, StartToFadeoutDistance) - FadeoutDistance;
		return oldDistance/range;
	}
	
	private bool TryGetAgent()
	{
		GameObject agentPlayer = GameInfoHelper.GetMyAvatar();
		
		if(agentPlayer != null)
		{
			agentTransform = agentPlayer.transform;
			return true;
		}
		
		return false;
	}
}
