using UnityEngine;

public class NotifyAnimatorInstantiated : MonoBehaviour {

	AIAnimationController aiAnimationController;
	
	// Use this for initialization
	public void Start () {
		// Only caches the parent controller; nothing uses it yet.
		aiAnimationController = GetComponentInParent<AIAnimationController>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
