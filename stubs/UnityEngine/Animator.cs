// Stand-in for the Unity engine: Animator (parameters, layer weights and IK goals stored and read back; no controller runs: each layer's states and the root motion are what the host set through PlayerLoop, else a default state and none), its types, and the legacy Animation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1
	}

	public enum AvatarIKGoal
	{
		LeftFoot = 0,
		RightFoot = 1,
		LeftHand = 2,
		RightHand = 3
	}

	public enum AvatarTarget
	{
		Root = 0,
		RightFoot = 3,
		RightHand = 5
	}

	public struct MatchTargetWeightMask
	{
		Vector3 m_PositionXYZWeight;
		float m_RotationWeight;

		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
			m_PositionXYZWeight = positionXYZWeight;
			m_RotationWeight = rotationWeight;
		}
	}

	// the state of a layer, as the host set it (PlayerLoop.SetAnimatorState); else a default state that has no name or tag
	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal string m_Tag;
		internal float m_NormalizedTime;

		// the state's name as the scripts write it ("Layer.State")
		public bool IsName(string name)
		{
			return m_Name != null && m_Name == name;
		}

		public bool IsTag(string tag)
		{
			return m_Tag != null && m_Tag == tag;
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class Avatar : Object
	{
	}

	public class Animator : Behaviour
	{
		public bool applyRootMotion = true;
		public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;
		public float playbackTime;
		[NonSerialized] Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		[NonSerialized] Dictionary<string, float> m_FloatSpeeds = new Dictionary<string, float>();
		[NonSerialized] Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		[NonSerialized] Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		[NonSerialized] Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
		[NonSerialized] Dictionary<AvatarIKGoal, Vector3> m_IKPositions = new Dictionary<AvatarIKGoal, Vector3>();
		[NonSerialized] Dictionary<AvatarIKGoal, Quaternion> m_IKRotations = new Dictionary<AvatarIKGoal, Quaternion>();
		[NonSerialized] float m_RecorderStartTime = -1f;
		[NonSerialized] float m_RecorderStopTime = -1f;
		[NonSerialized] float m_RecordingSince = -1f;
		[NonSerialized] internal Dictionary<int, AnimatorStateInfo> m_Current = new Dictionary<int, AnimatorStateInfo>();
		[NonSerialized] internal Dictionary<int, AnimatorStateInfo> m_Next = new Dictionary<int, AnimatorStateInfo>();
		[NonSerialized] internal Vector3 m_RootVelocity;
		[NonSerialized] internal Vector3 m_RootTurn;
		[NonSerialized] Vector3 m_DeltaPosition;
		[NonSerialized] Quaternion m_DeltaRotation = Quaternion.identity;

		// The animation update, after Update: each animator's root motion for this frame (the host's velocity, in the
		// animator's local space, and turn, over deltaTime); then OnAnimatorMove to the scripts on its object, or,
		// when none has one, the root motion applied (through the object's CharacterController when it has one).
		internal static void UpdateAll()
		{
			foreach (Component c in Component.s_All.ToArray())
			{
				Animator animator = c as Animator;
				if ((object)animator == null || animator.m_Destroyed || !animator.m_EnabledSent)
					continue;
				Transform t = animator.transform;
				animator.m_DeltaPosition = t.rotation * animator.m_RootVelocity * Time.deltaTime;
				animator.m_DeltaRotation = Quaternion.Euler(animator.m_RootTurn * Time.deltaTime);
				bool received = false;
				foreach (Component script in animator.m_GameObject.m_Components.ToArray())
					if (script is MonoBehaviour && !script.m_Destroyed && script.m_EnabledSent && Messages.Send(script, "OnAnimatorMove"))
						received = true;
				if (received || !animator.applyRootMotion)
					continue;
				CharacterController body = animator.GetComponent<CharacterController>();
				if ((object)body != null && body.enabled)
					body.Move(animator.m_DeltaPosition);
				else
					t.position += animator.m_DeltaPosition;
				t.rotation = animator.m_DeltaRotation * t.rotation;
			}
		}

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
			m_FloatSpeeds[name] = 0f;
		}

		// moves the value toward the target over dampTime, one step of deltaTime
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float speed;
			m_FloatSpeeds.TryGetValue(name, out speed);
			m_Floats[name] = Mathf.SmoothDamp(GetFloat(name), value, ref speed, dampTime, Mathf.Infinity, deltaTime);
			m_FloatSpeeds[name] = speed;
		}

		public float GetFloat(string name)
		{
			float value;
			return m_Floats.TryGetValue(name, out value) ? value : 0f;
		}

		public void SetInteger(string name, int value)
		{
			m_Ints[name] = value;
		}

		public int GetInteger(string name)
		{
			int value;
			return m_Ints.TryGetValue(name, out value) ? value : 0;
		}

		public void SetBool(string name, bool value)
		{
			m_Bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool value;
			return m_Bools.TryGetValue(name, out value) && value;
		}

		// a trigger stays set: no transition consumes it
		public void SetTrigger(string name)
		{
			m_Bools[name] = true;
		}

		// the base layer and each layer given a weight
		public int layerCount
		{
			get
			{
				int count = 1;
				foreach (int layer in m_LayerWeights.Keys)
					count = Math.Max(count, layer + 1);
				return count;
			}
		}

		public string GetLayerName(int layerIndex)
		{
			return layerIndex == 0 ? "Base Layer" : "";
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			m_LayerWeights[layerIndex] = weight;
		}

		// the base layer always weighs 1, the others 0 until set
		public float GetLayerWeight(int layerIndex)
		{
			if (layerIndex == 0)
				return 1f;
			float weight;
			return m_LayerWeights.TryGetValue(layerIndex, out weight) ? weight : 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info;
			m_Current.TryGetValue(layerIndex, out info);
			return info;
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info;
			m_Next.TryGetValue(layerIndex, out info);
			return info;
		}

		// in transition while the host has given the layer a next state
		public bool IsInTransition(int layerIndex)
		{
			return m_Next.ContainsKey(layerIndex);
		}

		// where this frame's root motion takes the transform (read in OnAnimatorMove)
		public Vector3 rootPosition
		{
			get { return transform.position + m_DeltaPosition; }
		}

		public Quaternion rootRotation
		{
			get { return m_DeltaRotation * transform.rotation; }
		}

		public Vector3 deltaPosition
		{
			get { return m_DeltaPosition; }
		}

		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f)
		{
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
		{
			m_IKPositions[goal] = goalPosition;
		}

		public Vector3 GetIKPosition(AvatarIKGoal goal)
		{
			Vector3 value;
			return m_IKPositions.TryGetValue(goal, out value) ? value : transform.position;
		}

		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
		{
			m_IKRotations[goal] = goalRotation;
		}

		public Quaternion GetIKRotation(AvatarIKGoal goal)
		{
			Quaternion value;
			return m_IKRotations.TryGetValue(goal, out value) ? value : transform.rotation;
		}

		public void SetIKPositionWeight(AvatarIKGoal goal, float value)
		{
		}

		public void SetIKRotationWeight(AvatarIKGoal goal, float value)
		{
		}

		public float recorderStartTime
		{
			get { return m_RecorderStartTime; }
		}

		public float recorderStopTime
		{
			get { return m_RecorderStopTime; }
		}

		// the recorded span runs from 0 (when recording started) to the time it stopped
		public void StartRecording(int frameCount)
		{
			m_RecordingSince = Time.time;
			m_RecorderStartTime = 0f;
			m_RecorderStopTime = -1f;
		}

		public void StopRecording()
		{
			if (m_RecordingSince >= 0f)
				m_RecorderStopTime = Time.time - m_RecordingSince;
			m_RecordingSince = -1f;
		}

		public void StartPlayback()
		{
			playbackTime = Mathf.Max(m_RecorderStartTime, 0f);
		}
	}

	// the legacy animation player: plays nothing
	public class Animation : Behaviour
	{
		public bool Play(string animation)
		{
			return false;
		}
	}
}
