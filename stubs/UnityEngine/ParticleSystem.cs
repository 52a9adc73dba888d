// Stand-in for the Unity engine: ParticleSystem, playing (nothing shown) from Play until Stop, or for its duration when it does not loop.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		[NonSerialized] bool m_Playing;
		[NonSerialized] double m_StartTime;

		public bool isPlaying
		{
			get { return m_Playing && (loop || Time.s_Time - m_StartTime <= duration); }
		}

		public bool isStopped
		{
			get { return !isPlaying; }
		}

		public void Play()
		{
			if (!isPlaying)
				m_StartTime = Time.s_Time;
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
