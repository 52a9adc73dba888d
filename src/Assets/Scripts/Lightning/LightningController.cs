using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Lightning
{
	/// <summary>
	/// The transformer's lightning: a jagged line from this object to each target and back, redrawn
	/// every frame; clearing the targets ends it.
	/// </summary>
	public class LightningController : MonoBehaviour
	{
		public LineRenderer lineRenderer;
		public int segmentCount = 12;
		/// <summary>
		/// How far, in units, the inner points of a bolt stray from the straight line.
		/// </summary>
		public float jitter = 0.3f;

		private readonly List<Transform> targets = new List<Transform>();

		public void AddTarget(Transform target)
		{
			targets.Add(target);
		}

		public List<Transform> GetTargets()
		{
			return targets;
		}

		private void Update()
		{
			if (lineRenderer == null)
			{
				return;
			}
			targets.RemoveAll(target => target == null);
			lineRenderer.enabled = targets.Count > 0;

			List<Vector3> points = new List<Vector3>();
			for (int i = 0; i < targets.Count; i++)
			{
				AddBolt(points, transform.position, targets[i].position);
				AddBolt(points, targets[i].position, transform.position);
			}
			lineRenderer.SetVertexCount(points.Count);
			for (int i = 0; i < points.Count; i++)
			{
				lineRenderer.SetPosition(i, points[i]);
			}
		}

		private void AddBolt(List<Vector3> points, Vector3 start, Vector3 end)
		{
			for (int n = 0; n <= segmentCount; n++)
			{
				Vector3 point = Vector3.Lerp(start, end, (float)n / segmentCount);
				if (n > 0 && n < segmentCount)
				{
					point += new Vector3(Random.Range(-jitter, jitter), Random.Range(-jitter, jitter), Random.Range(-jitter, jitter));
				}
				points.Add(point);
			}
		}
	}
}
