/*
 * Shared colour constants written as 0–255 channel values and divided by 255 to land in Unity's
 * 0–1 range. SetColorAlpha returns a colour with its alpha replaced.
 */
using UnityEngine;

	public static class ColorHelper
	{
		public static readonly Color KatyaTacMapColor = new Color(21, 169, 207, 255)/255;

		public static readonly Color ConnectedNode = new Color(255f, 192f, 28f, 255f) / 255f;
		public static readonly Color HackedNode = new Color(61f, 136f, 223f, 255f) / 255f;

		/// <summary>
		/// Color is a struct passed by value, so the caller's variable keeps its alpha and the
		/// altered copy is returned.
		/// </summary>
		public static Color SetColorAlpha(Color color, float value)
		{
			color.a = value;
			return color;
		}

	    public static readonly Color EnableMCView = new Color(255f,192f,28f, 255f) / 255f;

        public static readonly Color EvenMailColor = new Color(230f, 230f, 230f, 255f) / 255f;
        public static readonly Color SelectMailColor = new Color(204f, 204f, 204f, 255f) / 255f;

	}
