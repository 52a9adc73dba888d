// Stand-in for the Highlighting System's Highlighter: holds the constant highlight's colour and whether it is on; nothing is drawn.
using UnityEngine;

namespace HighlightingSystem
{
	public class Highlighter : MonoBehaviour
	{
		public Color constantColor = Color.yellow;
		public bool constantly;

		public void ConstantParams(Color color)
		{
			constantColor = color;
		}

		public void ConstantOnImmediate()
		{
			constantly = true;
		}

		public void ConstantOffImmediate()
		{
			constantly = false;
		}
	}
}
