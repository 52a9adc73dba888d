// Stand-in for iTween: tweens of position, rotation, colour and plain values, run over time in the frame loop by an iTween component on the target.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInOutQuad,
		easeInOutCubic,
		easeInOutCirc,
		easeOutBack
	}

	// What the tween animates: "move", "rotate", "color" or "value".
	[NonSerialized]
	private string type;
	[NonSerialized]
	private float time;
	[NonSerialized]
	private EaseType easeType;
	[NonSerialized]
	private bool pingPong;
	[NonSerialized]
	private Hashtable args;
	[NonSerialized]
	private float elapsed;
	[NonSerialized]
	private bool reverse;
	[NonSerialized]
	private float lastEased;
	[NonSerialized]
	private bool isLocal;
	[NonSerialized]
	private Vector3 fromVector;
	[NonSerialized]
	private Vector3 toVector;
	[NonSerialized]
	private float fromValue;
	[NonSerialized]
	private float toValue;
	[NonSerialized]
	private Renderer[] renderers;
	[NonSerialized]
	private Color[][] fromColors;
	[NonSerialized]
	private Color toColor;

	// Pairs of key and value; keys compare without case ("easetype" and "easeType" are one key).
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hashTable = new Hashtable(StringComparer.OrdinalIgnoreCase);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash needs key and value pairs.");
			return hashTable;
		}
		for (int i = 0; i < args.Length; i += 2)
			hashTable[args[i]] = args[i + 1];
		return hashTable;
	}

	// Moves to "position" (local when "islocal") over "time" seconds.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "move");
	}

	// Turns by the euler angles "amount" about the object's own axes over "time" seconds.
	public static void RotateAdd(GameObject target, Hashtable args)
	{
		Launch(target, args, "rotate");
	}

	// Fades the renderers' material colours to "color" over "time"; with "includeChildren" each child gets its own tween.
	public static void ColorTo(GameObject target, Hashtable args)
	{
		if (args.ContainsKey("includeChildren") && (bool)args["includeChildren"])
			foreach (Transform child in target.transform)
				ColorTo(child.gameObject, args);
		Launch(target, args, "color");
	}

	// Runs a float from "from" to "to" over "time", sending each value to the "onupdate" method of the target.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "value");
	}

	// A new tween replaces one of the same kind still running on the target.
	private static void Launch(GameObject target, Hashtable args, string type)
	{
		foreach (iTween running in target.GetComponents<iTween>())
			if (running.type == type)
				Destroy(running);
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.args = args;
		tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.easeType = ReadEaseType(args);
		tween.pingPong = args.ContainsKey("loopType") && string.Equals(args["loopType"].ToString(), "pingPong", StringComparison.OrdinalIgnoreCase);
		tween.Begin();
	}

	private static EaseType ReadEaseType(Hashtable args)
	{
		if (!args.ContainsKey("easeType"))
			return EaseType.linear;
		object value = args["easeType"];
		if (value is EaseType)
			return (EaseType)value;
		EaseType parsed;
		return Enum.TryParse(value.ToString(), out parsed) ? parsed : EaseType.linear;
	}

	private void Begin()
	{
		switch (type)
		{
			case "move":
				isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
				fromVector = isLocal ? transform.localPosition : transform.position;
				toVector = (Vector3)args["position"];
				break;
			case "rotate":
				toVector = (Vector3)args["amount"];
				break;
			case "color":
				toColor = (Color)args["color"];
				renderers = GetComponents<Renderer>();
				fromColors = new Color[renderers.Length][];
				for (int i = 0; i < renderers.Length; i++)
				{
					Material[] materials = renderers[i].materials;
					fromColors[i] = new Color[materials.Length];
					for (int m = 0; m < materials.Length; m++)
						fromColors[i][m] = materials[m].color;
				}
				break;
			case "value":
				fromValue = Convert.ToSingle(args["from"]);
				toValue = Convert.ToSingle(args["to"]);
				break;
		}
	}

	private void Update()
	{
		elapsed += Time.deltaTime;
		float percent = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(Ease(easeType, reverse ? 1f - percent : percent));
		if (percent < 1f)
			return;
		if (pingPong)
		{
			elapsed = 0f;
			reverse = !reverse;
		}
		else
		{
			Destroy(this);
		}
	}

	private void Apply(float eased)
	{
		switch (type)
		{
			case "move":
				Vector3 position = fromVector + (toVector - fromVector) * eased;
				if (isLocal)
					transform.localPosition = position;
				else
					transform.position = position;
				break;
			case "rotate":
				transform.Rotate(toVector * (eased - lastEased), Space.Self);
				break;
			case "color":
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] == null)
						continue;
					Material[] materials = renderers[i].materials;
					for (int m = 0; m < materials.Length && m < fromColors[i].Length; m++)
						materials[m].color = LerpColor(fromColors[i][m], toColor, eased);
				}
				break;
			case "value":
				if (args.ContainsKey("onupdate"))
					gameObject.SendMessage((string)args["onupdate"], fromValue + (toValue - fromValue) * eased, SendMessageOptions.DontRequireReceiver);
				break;
		}
		lastEased = eased;
	}

	// Eases may overshoot (easeOutBack), so the colour is not clamped.
	private static Color LerpColor(Color a, Color b, float t)
	{
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}

	private static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
			case EaseType.easeInOutCubic:
				return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
			case EaseType.easeInOutCirc:
				return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f : ((float)Math.Sqrt(1f - Mathf.Pow(-2f * t + 2f, 2f)) + 1f) / 2f;
			case EaseType.easeOutBack:
				const float overshoot = 1.70158f;
				return 1f + (overshoot + 1f) * Mathf.Pow(t - 1f, 3f) + overshoot * Mathf.Pow(t - 1f, 2f);
			default:
				return t;
		}
	}
}
