// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, GUIUtility, GUIStyle, GUIContent, Event); nothing is drawn and no control is ever pressed; the text field takes the host's key events.
using System;

namespace UnityEngine
{
	public enum EventType
	{
		KeyDown = 4,
		Repaint = 7
	}

	public sealed class Event
	{
		internal static Event s_Current = new Event();

		public EventType type = EventType.Repaint;
		public KeyCode keyCode;
		public char character;

		// the event OnGUI is handling: a key event the host gave (PlayerLoop.KeyEvent), else the repaint
		public static Event current
		{
			get { return s_Current; }
		}
	}

	public class GUIContent
	{
		public string text = "";

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = new Color(0f, 0f, 0f, 1f);
		public Texture2D background;
	}

	[Serializable]
	public class GUIStyle
	{
		// the size of a character of the built-in font, in pixels
		const float k_CharWidth = 7f;
		const float k_LineHeight = 16f;

		public GUIStyleState normal = new GUIStyleState();

		// the text's size in the built-in fixed-width font
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content == null || content.text == null ? "" : content.text).Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Math.Max(longest, line.Length);
			return new Vector2(longest * k_CharWidth, lines.Length * k_LineHeight);
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		public static Color contentColor { get; set; } = new Color(1f, 1f, 1f, 1f);

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void Label(Rect position, string text)
		{
		}

		public static void Label(Rect position, GUIContent content)
		{
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			return value;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			func(id);
			return clientRect;
		}

		public static void DragWindow()
		{
		}
	}

	public static class GUILayout
	{
		public static void Label(string text)
		{
		}

		public static bool Button(string text)
		{
			return false;
		}

		public static bool Toggle(bool value, string text)
		{
			return value;
		}

		// the text field has the keyboard: a key event types its character (not a control character) or, Backspace, deletes one
		public static string TextField(string text)
		{
			Event e = Event.current;
			if (e.type != EventType.KeyDown)
				return text;
			if (e.keyCode == KeyCode.Backspace || e.character == '\b')
				return text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
			return e.character >= ' ' ? text + e.character : text;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static void BeginHorizontal()
		{
		}

		public static void EndHorizontal()
		{
		}
	}

	public static class GUIUtility
	{
		// GUI.matrix so that what follows is scaled about the pivot
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			AroundPivot(Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale.x, scale.y, 1f)), pivotPoint);
		}

		// GUI.matrix so that what follows is rotated about the pivot (degrees)
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			AroundPivot(Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 0f, angle), Vector3.one), pivotPoint);
		}

		static void AroundPivot(Matrix4x4 m, Vector2 pivotPoint)
		{
			Vector3 pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.identity, Vector3.one) * m * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}
}
