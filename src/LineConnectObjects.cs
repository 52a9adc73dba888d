/*
 * Draws a LineRenderer through the listed transforms and updates every vertex each frame.
 */
using UnityEngine;

public class LineConnectObjects : MonoBehaviour {
	
	public Transform[] transforms;
	private LineRenderer lineRenderer;
	
	// Use this for initialization
	void Awake () {
		lineRenderer = GetComponent<LineRenderer>();
		lineRenderer.SetVertexCount(transforms.Length);
	}
	
	// Update is called once per frame
	void Update () {
        for (int i = 0; i < transforms.Length; i++)
        {
            // Every vertex takes its z from transforms[1], so all points share one depth and the
            // array needs at least two entries.
            Vector3 pos = new Vector3(transforms[i].position.x, transforms[i].position.y, transforms[1].position.z);
            lineRenderer.SetPosition(i, pos);
        }
	}
}
