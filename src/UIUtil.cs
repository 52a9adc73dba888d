/*
 * Screen-space helpers for UI icons and fades. GetRelativeScreenPos projects a world point with
 * the camera and, when the point lies inside a 20-pixel margin in front of the camera, returns it
 * relative to the screen centre. Otherwise it passes the projection to CalculateOffscreenData,
 * which finds where the line from the centre toward that point meets the inset screen border.
 * StartAlphaFade runs a widget alpha fade on a Coroutiner host.
 */
using UnityEngine;
using System.Collections;

public static class UIUtil
{
	public struct IconScreenData
	{
		public Vector2 position;
		public bool isOffscreen;

		public IconScreenData(Vector2 pos, bool offscreen)
		{
			position = pos;
			isOffscreen = offscreen;
		}
	}
	
	/// <summary>
	/// Positions in the result are offsets from the screen centre, not from the bottom-left pixel
	/// origin.
	/// </summary>
	public static IconScreenData GetRelativeScreenPos(Camera cam, Vector3 pos)
	{
		Vector3 screenPos = cam.WorldToScreenPoint(pos);
		Vector2 halfScreenPos = new Vector2(Screen.width / 2f, Screen.height / 2f);

		// Object is in front of the camera and onscreen? Return immediately, offset from centre of the screen.
		if (screenPos.z > 0
		    && screenPos.x > 20 && screenPos.x < Screen.width - 20 && screenPos.y > 20 && screenPos.y < Screen.height - 20)
		{
			IconScreenData data = new IconScreenData(screenPos - (Vector3)halfScreenPos, false);
			return data;
		}

		if (screenPos.z < 0)
		{
			// Points behind the camera project mirrored, so mirroring about the screen centre flips
			// the direction before the edge icon is placed.
			screenPos.x = Screen.width - screenPos.x;
			screenPos.y = Screen.height - screenPos.y;
		}

		return(CalculateOffscreenData(screenPos, halfScreenPos, 20.0f));
	}
	
	public static IconScreenData CalculateOffscreenData(Vector2 offsetPos, Vector2 center, float edgeOffset)
	{
		offsetPos -= center;
		
		// After subtracting 90°, cos follows the vertical offset and the negated sin the
		// horizontal one, so m below is the slope dy/dx of the line from the centre.
		float angle = Mathf.Atan2(offsetPos.y, offsetPos.x);
		angle -= 90 * Mathf.Deg2Rad;
		
		float cos = Mathf.Cos(angle);
		float sin = -Mathf.Sin(angle);
		// A purely vertical direction makes sin zero and m infinite, and the y / m below then
		// gives x = 0.
		float m = cos / sin;
		Vector2 screenBounds = center;
		
		// Upward directions are first placed on the top edge, all others on the bottom edge, each
		// inset by edgeOffset.
		if (cos > 0)
		{
			offsetPos = new Vector2(screenBounds.y / m, screenBounds.y - edgeOffset);
		}
		
		else
		{
			offsetPos = new Vector2(-screenBounds.y / m, -screenBounds.y + edgeOffset);
		}
		
		// If the top or bottom intersection lies past a side, the line meets that side first. On
		// an 800×600 screen, offset (400, 100) gives m = 0.25 and x = 300 / 0.25 = 1200, which is
		// past 400, so the result becomes (380, 100).
		if (offsetPos.x > screenBounds.x)
		{
			offsetPos = new Vector2(screenBounds.x - edgeOffset, screenBounds.x * m);
		}
		
		else if (offsetPos.x < -screenBounds.x)
		{
			offsetPos = new Vector2(-screenBounds.x + edgeOffset, -screenBounds.x * m);
		}

		float screenWidticeHalf = Screen.width / 2.0f - edgeOffset;
		float screenHeighticeHalf = Screen.height / 2.0f - edgeOffset;
		// The final clamp keeps both coordinates inside the rectangle inset by edgeOffset on every
		// side.
		offsetPos = new Vector2(Mathf.Clamp(offsetPos.x, -screenWidticeHalf, screenWidticeHalf), Mathf.Clamp(offsetPos.y, -screenHeighticeHalf, screenHeighticeHalf));

		return new IconScreenData(offsetPos, true);
	}

	public static Coroutine StartAlphaFade(UIWidget widget, float from, float to, float time )
	{
		// Arguments are boxed into an object array for AlphaFade, which unboxes them by position
		// and type.
		return Coroutiner.StartCoroutine(AlphaFade(new object[]{ widget, from, to, time }));
	}

	private static IEnumerator AlphaFade(object[] parms)
	{
		UIWidget widget = (UIWidget)parms[0];
		float from = (float)parms[1];
		float to = (float)parms[2];
		float time = (float)parms[3];

		float start = Time.time;
		float normalisedTime = 0;
		// Ends once normalisedTime reaches 1, where Lerp returns `to`.
		while (normalisedTime < 1)
		{
			float elapsed = Time.time - start;
			// With time 2 and 0.5 s elapsed, normalisedTime is 0.25, so alpha sits a quarter of
			// the way from from to to.
			normalisedTime = Mathf.Clamp(elapsed / time, 0, 1);
			widget.alpha = Mathf.Lerp(from, to, normalisedTime);
			MiscUtils.RegisterWhileLoop();
			yield return null;
		}
		
		yield return true;
	}

}
