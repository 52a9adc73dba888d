using UnityEngine;

/// <summary>
/// Spins around the Y axis every frame at angle × 100 degrees per second; the default angle of 1
/// gives 100°/s.
/// </summary>
public class RotateGameObject : MonoBehaviour {

    public float angle = 1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        Quaternion rotation = transform.rotation;
        // The rotation is multiplied on the right, so it turns around the object's own up axis.
        transform.rotation = rotation * Quaternion.Euler(0, angle * Time.deltaTime * 100, 0);
	}
}
