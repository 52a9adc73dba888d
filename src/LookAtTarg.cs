using UnityEngine;

public class LookAtTarg : MonoBehaviour {

    public GameObject target;

	void Awake () {
        
	}
	
	// Update is called once per frame
	void Update () {
        // Runs only for the hacker role, and only after the mission has started.
        if (GameInfo.gameRole == GameRole.MC && MissionFlowManager.gameHasStarted)
        {
            if (target == null)
            {
                // Falls back to the local hacker avatar when no target is assigned.
                target = GameInfoHelper.GetMyAvatar();
            }   

            Vector3 targetPos = target.transform.position;

            targetPos.y = transform.position.y;
            // Look at the target on the horizontal plane
            this.gameObject.transform.LookAt(targetPos);

            //rotate 90 degrees
            transform.RotateAround(transform.right, 90);
        }
	}
}
