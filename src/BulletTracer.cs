/*
 * Draws a moving bullet tracer from a shot's origin toward its end point. The static factory
 * spawns the prefab facing the end point and sets up the component with its line hidden. Each
 * Update then shows the line, moves the object forward at 150 units per second, and destroys it
 * once it has gone past the end.
 */
using UnityEngine;

public class BulletTracer : MonoBehaviour
{
	private LineRenderer lineRenderer;
	
	private Vector3 origin;                    
	private Vector3 endPoint;                    
	
	public static void InstantiateBulletTracer(GameObject prefab, Vector3 origin, Vector3 endPoint)
	{
		Vector3 direction = (endPoint-origin).normalized;
		
		// Instantiate bullet tracer
		GameObject bulletTracer = Instantiate(prefab, origin, Quaternion.LookRotation(direction)) as GameObject;
		MiscUtils.ParentToTrash(bulletTracer);
		if (bulletTracer != null)
		{
			BulletTracer tracer = bulletTracer.GetComponent<BulletTracer>();
			tracer.endPoint = endPoint - direction;
			tracer.origin = origin;
			tracer.lineRenderer = tracer.GetComponent<LineRenderer>();
			tracer.lineRenderer.enabled = false;
		}
		else
		{
			Debug.LogError("bulletTracer is null");
		}
	}	
	
	void Update() 
	{
		if (lineRenderer == null)
		{
			lineRenderer = GetComponent<LineRenderer>();
		}
		
		if (!lineRenderer.enabled)
		{
			lineRenderer.enabled = true;
		}
		
		// Move the bullet tracer along the shot direction
		transform.position += transform.forward * Time.deltaTime * 150.0f;
		
		Vector3 traveledVector = transform.position - origin;
		Vector3	distVector = endPoint - origin;
		
		// Squared lengths are compared, so 11 units travelled toward an end 10 units away gives
		// 1.21, which destroys the tracer.
		if ( (traveledVector.sqrMagnitude / distVector.sqrMagnitude) > 1.0f ) 
		{
			Destroy(gameObject);
		}
	}
}
