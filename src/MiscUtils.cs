using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class MiscUtils
{
	/// <summary>
	/// Iterations that one caller may register in one frame before RegisterWhileLoop reports a
	/// loop that does not end.
	/// </summary>
	private const int WHILE_LOOP_LIMIT = 1000;

	/// <summary>
	/// Loop iterations registered this frame, per caller (MiscUtils itself for static callers).
	/// MissionFlowManager clears it every frame.
	/// </summary>
	public static Dictionary<object, int> whileCount = new Dictionary<object, int>();

	#region Hierarchy and layers

	/// <summary>
	/// Depth-first search of root and everything below it, inactive objects included, for the
	/// first transform with that name; null when there is none.
	/// </summary>
	public static Transform SearchHierarchyForBone(Transform root, string name)
	{
		if (root.name == name)
		{
			return root;
		}
		for (int i = 0; i < root.childCount; i++)
		{
			Transform found = SearchHierarchyForBone(root.GetChild(i), name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Like SearchHierarchyForBone, by Unity tag.
	/// </summary>
	public static Transform SearchHierachyForTag(Transform root, string tag)
	{
		if (root.CompareTag(tag))
		{
			return root;
		}
		for (int i = 0; i < root.childCount; i++)
		{
			Transform found = SearchHierachyForTag(root.GetChild(i), tag);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static GameObject GetFirstInHierarchy(this GameObject root, string name)
	{
		Transform found = SearchHierarchyForBone(root.transform, name);
		return found != null ? found.gameObject : null;
	}

	/// <summary>
	/// The first T on the object or on one of its parents, going up.
	/// </summary>
	public static T GetComponentInParents<T>(this GameObject gameObject) where T : Component
	{
		for (Transform t = gameObject.transform; t != null; t = t.parent)
		{
			T component = t.GetComponent<T>();
			if (component != null)
				return component;
		}
		return null;
	}

	/// <summary>
	/// root and every object below it.
	/// </summary>
	public static GameObject[] GetAllInHierarchy(GameObject root, bool includeInactive = false)
	{
		Transform[] transforms = root.GetComponentsInChildren<Transform>(includeInactive);
		GameObject[] gameObjects = new GameObject[transforms.Length];
		for (int i = 0; i < transforms.Length; i++)
		{
			gameObjects[i] = transforms[i].gameObject;
		}
		return gameObjects;
	}

	public static void DisableChildren(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			parent.GetChild(i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Parents a spawned effect under the scene's "Trash" object (made on first use) rather than
	/// leaving it at the scene root. A null object is ignored.
	/// </summary>
	public static void ParentToTrash(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		GameObject trash = GameObject.Find("Trash");
		if (trash == null)
		{
			trash = new GameObject("Trash");
		}
		go.transform.parent = trash.transform;
	}

	/// <summary>
	/// Runs the Init of the character's components once it is spawned or loaded, in an order where
	/// each finds what it reads: AI knowledge and health before the weapon, the weapon (equipped
	/// by its Init) before SharedKnownEntity, which reads whether one is carried.
	/// </summary>
	public static void CallInits(GameObject character)
	{
		AIKnowledge aiKnowledge = character.GetComponent<AIKnowledge>();
		if (aiKnowledge != null) aiKnowledge.Init();
		AIHealth aiHealth = character.GetComponent<AIHealth>();
		if (aiHealth != null) aiHealth.Init();
		AISensors aiSensors = character.GetComponent<AISensors>();
		if (aiSensors != null) aiSensors.Init();
		AIWeaponController aiWeaponController = character.GetComponent<AIWeaponController>();
		if (aiWeaponController != null) aiWeaponController.Init();
		BehaviourController behaviourController = character.GetComponent<BehaviourController>();
		if (behaviourController != null) behaviourController.Init();
		BarkController barkController = character.GetComponent<BarkController>();
		if (barkController != null) barkController.Init();
		WaypointController waypointController = character.GetComponent<WaypointController>();
		if (waypointController != null) waypointController.Init();
		PersonalHeatMapController personalHeatMapController = character.GetComponent<PersonalHeatMapController>();
		if (personalHeatMapController != null) personalHeatMapController.Init();

		PlayerHealth playerHealth = character.GetComponent<PlayerHealth>();
		if (playerHealth != null) playerHealth.Init();
		Inventory inventory = character.GetComponent<Inventory>();
		if (inventory != null) inventory.Init();
		AgentWeaponController agentWeaponController = character.GetComponent<AgentWeaponController>();
		if (agentWeaponController != null) agentWeaponController.Init();
		AgentCoverController agentCoverController = character.GetComponent<AgentCoverController>();
		if (agentCoverController != null) agentCoverController.Init();
		TakedownController takedownController = character.GetComponent<TakedownController>();
		if (takedownController != null) takedownController.Init();
		ArrestController arrestController = character.GetComponent<ArrestController>();
		if (arrestController != null) arrestController.Init();
		AgentLocomotionController locomotionController = character.GetComponent<AgentLocomotionController>();
		if (locomotionController != null) locomotionController.Init();
		ClimbController climbController = character.GetComponent<ClimbController>();
		if (climbController != null) climbController.Init();

		SharedKnownEntity sharedKnownEntity = character.GetComponent<SharedKnownEntity>();
		if (sharedKnownEntity != null) sharedKnownEntity.Init();
		FootSteps footSteps = character.GetComponent<FootSteps>();
		if (footSteps != null) footSteps.Init();
	}

	#endregion

	#region Interactable objects

	/// <summary>
	/// The first live InteractableObject whose own tag field (not the Unity tag) is tag; null when
	/// there is none.
	/// </summary>
	public static InteractableObject GetFirstInteractableObjectByTag(string tag)
	{
		return GetFirstInteractableObjectByTag<InteractableObject>(tag);
	}

	public static T GetFirstInteractableObjectByTag<T>(string tag) where T : InteractableObject
	{
		InteractableObject[] all = UnityEngine.Object.FindObjectsOfType<InteractableObject>();
		for (int i = 0; i < all.Length; i++)
		{
			if (all[i].tag == tag && all[i] is T)
			{
				return (T)all[i];
			}
		}
		return null;
	}

	public static List<T> GetInteractableObjectsByTag<T>(string tag) where T : InteractableObject
	{
		List<T> result = new List<T>();
		InteractableObject[] all = UnityEngine.Object.FindObjectsOfType<InteractableObject>();
		for (int i = 0; i < all.Length; i++)
		{
			if (all[i].tag == tag && all[i] is T)
			{
				result.Add((T)all[i]);
			}
		}
		return result;
	}

	public static List<InteractableObject> GetInteractableObjectByTagName(string tag)
	{
		return GetInteractableObjectsByTag<InteractableObject>(tag);
	}

	/// <summary>
	/// Every live InteractableObject of that type or a subclass of it.
	/// </summary>
	public static List<InteractableObject> GetInteractableObjectByType(Type type)
	{
		List<InteractableObject> result = new List<InteractableObject>();
		InteractableObject[] all = UnityEngine.Object.FindObjectsOfType<InteractableObject>();
		for (int i = 0; i < all.Length; i++)
		{
			if (type.IsInstanceOfType(all[i]))
			{
				result.Add(all[i]);
			}
		}
		return result;
	}

	#endregion

	#region Math and geometry

	public static bool WithinDistance(this Vector3 a, Vector3 b, float distance)
	{
		return (a - b).sqrMagnitude <= distance * distance;
	}

	/// <summary>
	/// The vector flattened onto the ground plane (y = 0) and normalized.
	/// </summary>
	public static Vector3 NormalizeXZ(this Vector3 v)
	{
		v.y = 0f;
		return v.normalized;
	}

	/// <summary>
	/// The angle in degrees from from to to, positive when to lies clockwise seen from above
	/// (to the right), negative to the left.
	/// </summary>
	public static float SignedAngle(this Vector3 from, Vector3 to)
	{
		float angle = Vector3.Angle(from, to);
		return Vector3.Cross(from, to).y < 0f ? -angle : angle;
	}

	/// <summary>
	/// The side of t that direction points to on the ground plane: 0 front, 1 right, 2 back,
	/// 3 left.
	/// </summary>
	public static int GetDirectionInt(Transform t, Vector3 direction)
	{
		float angle = SignedAngle(NormalizeXZ(t.forward), NormalizeXZ(direction));
		if (angle >= -45f && angle <= 45f)
		{
			return 0;
		}
		if (angle > 45f && angle < 135f)
		{
			return 1;
		}
		if (angle < -45f && angle > -135f)
		{
			return 3;
		}
		return 2;
	}

	public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 eulerAngles)
	{
		return Quaternion.Euler(eulerAngles) * (point - pivot) + pivot;
	}

	/// <summary>
	/// The ground-plane direction from the listener towards the noise at from.
	/// </summary>
	public static Vector3 NoiseDirection(GameObject listener, Vector3 from)
	{
		return NormalizeXZ(from - listener.transform.position);
	}

	#endregion

	#region Navigation and physics

	/// <summary>
	/// The length of the navmesh path from from to to, or -1 when there is no path.
	/// </summary>
	public static float PathLength(Vector3 from, Vector3 to, int areaMask)
	{
		NavMeshPath path = new NavMeshPath();
		if (!NavMesh.CalculatePath(from, to, areaMask, path))
		{
			return -1f;
		}
		float length = 0f;
		for (int i = 1; i < path.corners.Length; i++)
		{
			length += Vector3.Distance(path.corners[i - 1], path.corners[i]);
		}
		return length;
	}

	/// <summary>
	/// The nearest navmesh point within maxDistance, or position itself when there is none.
	/// </summary>
	public static Vector3 SampleNavMesh(Vector3 position, float maxDistance, int areaMask)
	{
		NavMeshHit hit;
		if (NavMesh.SamplePosition(position, out hit, maxDistance, areaMask))
		{
			return hit.position;
		}
		return position;
	}

	/// <summary>
	/// The mask of the named layers; a name the project does not define is left out.
	/// </summary>
	public static int MakeLayerMask(params string[] layerNames)
	{
		int mask = 0;
		for (int i = 0; i < layerNames.Length; i++)
		{
			int layer = LayerMask.NameToLayer(layerNames[i]);
			if (layer >= 0)
			{
				mask |= 1 << layer;
			}
		}
		return mask;
	}

	/// <summary>
	/// Every layer but the player's own and Ignore Raycast, for rays cast from the player.
	/// </summary>
	public static int RaycastFromPlayerLayer
	{
		get { return ~MakeLayerMask(GameLayer.Player, GameLayer.PlayerModel, GameLayer.IgnoreRaycast); }
	}

	#endregion

	#region Serialization and enums

	/// <summary>
	/// The object as bytes for an RPC (IoUtil's serializer); null when it cannot be written, with
	/// the error logged if logErrors.
	/// </summary>
	public static byte[] ObjectToByteArray(object obj, bool logErrors)
	{
		try
		{
			return IoUtil.SerializeToBytes(obj);
		}
		catch (Exception e)
		{
			if (logErrors)
			{
				Debug.LogError("ObjectToByteArray failed for " + obj + ": " + e);
			}
			return null;
		}
	}

	/// <summary>
	/// The object ObjectToByteArray wrote; null when the bytes cannot be read, with the error
	/// logged if logErrors.
	/// </summary>
	public static object ByteArrayToObject(byte[] bytes, bool logErrors)
	{
		try
		{
			return IoUtil.DeserializeFromBytes(bytes);
		}
		catch (Exception e)
		{
			if (logErrors)
			{
				Debug.LogError("ByteArrayToObject failed: " + e);
			}
			return null;
		}
	}

	public static T ByteArrayToObject<T>(byte[] bytes)
	{
		object obj = ByteArrayToObject(bytes, true);
		return obj is T ? (T)obj : default(T);
	}

	/// <summary>
	/// The T attribute on the enum member value, or null when it has none.
	/// </summary>
	public static T GetAttributeOfType<T>(this Enum value) where T : Attribute
	{
		FieldInfo field = value.GetType().GetField(value.ToString());
		if (field == null)
		{
			return null;
		}
		object[] attributes = field.GetCustomAttributes(typeof(T), false);
		return attributes.Length > 0 ? (T)attributes[0] : null;
	}

	public static string AppendString(string[] parts)
	{
		return string.Concat(parts);
	}

	#endregion

	#region Misc

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates, UnityEngine.Random).
	/// </summary>
	public static void Shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}

	public static string GetSceneName()
	{
		return Application.loadedLevelName;
	}

	/// <summary>
	/// The tactical map colour of an AI: Katya's colour once bribed (as HackerBribeTool paints
	/// it), else by its alert state: red in combat, yellow while investigating, white otherwise.
	/// </summary>
	public static Color GetAITacMapColor(Transform ai)
	{
		AIKnowledge knowledge = ai.GetComponent<AIKnowledge>();
		if (knowledge == null)
		{
			return Color.white;
		}
		if (knowledge.bribed)
		{
			return ColorHelper.KatyaTacMapColor;
		}
		if (knowledge.state == AIState.Combat)
		{
			return Color.red;
		}
		if (knowledge.state == AIState.Investigating)
		{
			return Color.yellow;
		}
		return Color.white;
	}

	/// <summary>
	/// An AI's faction from its knowledge; a character without AIKnowledge is a player.
	/// </summary>
	public static Faction GetCharacterFaction(GameObject character)
	{
		AIKnowledge knowledge = character.GetComponent<AIKnowledge>();
		return knowledge != null ? knowledge.faction : Faction.Player;
	}

	/// <summary>
	/// The key bound to action in that slot (1 primary, 2 secondary), translated when the GUI
	/// texts have an entry for the key's name.
	/// </summary>
	public static string GetLocalizedKeyText(string action, int keybindingType)
	{
		string keyText = LAInput.GetText(action, keybindingType);
		if (LocalizationGUI.instance != null && LocalizationGUI.instance.Localized_Data != null
			&& LocalizationGUI.instance.Localized_Data.ContainsKey(keyText))
		{
			return LocalizationGUI.instance.Localized_Data[keyText];
		}
		return keyText;
	}

	/// <summary>
	/// Draws a horizontal circle in the scene view (debug lines only).
	/// </summary>
	public static void DrawDebugCircle(Vector3 center, float radius, Color color)
	{
		const int segments = 16;
		Vector3 previous = center + new Vector3(radius, 0f, 0f);
		for (int i = 1; i <= segments; i++)
		{
			float angle = i * 2f * Mathf.PI / segments;
			Vector3 next = center + new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
			Debug.DrawLine(previous, next, color);
			previous = next;
		}
	}

	#endregion

	#region Loop guard

	public static void RegisterWhileLoop()
	{
		RegisterWhileLoop(null);
	}

	/// <summary>
	/// Called once per iteration of a while loop: counts the caller's iterations this frame and
	/// logs an error once they reach WHILE_LOOP_LIMIT, naming the caller of a loop that may not
	/// end. The loop itself goes on.
	/// </summary>
	public static void RegisterWhileLoop(this object caller)
	{
		object key = caller ?? typeof(MiscUtils);
		int count;
		whileCount.TryGetValue(key, out count);
		count++;
		whileCount[key] = count;
		if (count == WHILE_LOOP_LIMIT)
		{
			Debug.LogError("A while loop in " + key + " has run " + WHILE_LOOP_LIMIT + " times this frame; it may never end.");
		}
	}

	#endregion
}
