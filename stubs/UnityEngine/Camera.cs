// Stand-in for the Unity engine: Camera, with perspective and orthographic projection between world, viewport and screen on Screen.width x Screen.height.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		// the part of the screen it draws to, from 0 to 1
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// the enabled camera tagged MainCamera
		public static Camera main
		{
			get
			{
				foreach (Component c in Component.s_All)
				{
					Camera cam = c as Camera;
					if ((object)cam != null && !cam.m_Destroyed && cam.m_Enabled && cam.m_GameObject.m_Running && cam.m_GameObject.CompareTag("MainCamera"))
						return cam;
				}
				return null;
			}
		}

		// the camera rendering now: nothing renders here
		public static Camera current
		{
			get { return null; }
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		public int pixelWidth
		{
			get { return (int)pixelRect.width; }
		}

		public int pixelHeight
		{
			get { return (int)pixelRect.height; }
		}

		float Aspect
		{
			get
			{
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
		}

		// half the view's height at one unit from the camera (perspective) or in all (orthographic)
		float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 v = Quaternion.Inverse(t.rotation) * (position - t.position);
			float h = HalfHeight(v.z);
			if (h == 0f)
				return new Vector3(0.5f, 0.5f, v.z);
			return new Vector3((v.x / (h * Aspect) + 1f) * 0.5f, (v.y / h + 1f) * 0.5f, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 v = new Vector3((position.x * 2f - 1f) * h * Aspect, (position.y * 2f - 1f) * h, position.z);
			Transform t = transform;
			return t.position + t.rotation * v;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			float x = r.width != 0f ? (position.x - r.x) / r.width : 0f;
			float y = r.height != 0f ? (position.y - r.y) / r.height : 0f;
			return ViewportToWorldPoint(new Vector3(x, y, position.z));
		}

		// from the near plane through the screen point
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
	}
}
