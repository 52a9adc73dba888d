/*
 * On Awake, caches this AI's sibling components and the AILabelManager found on the scene object
 * tagged "AIManager". That lookup needs such a tagged object carrying an AILabelManager in the
 * scene. The gizmo hook draws nothing.
 */
using UnityEngine;

public class AILabel : MonoBehaviour {

	AIKnowledge knowledge = null;
	AISensors sensors = null;
	AILocomotionController locomotionController = null;
	AILabelManager labelManager = null;
	AIWeaponController weaponController = null;
	AIHealth health = null;
	AIAnimationController animationController = null;
	BehaviourController behaviourController = null;
	Joints playerJoints = null;
	
	void Awake () {
		knowledge = gameObject.GetComponent<AIKnowledge>();
		sensors = gameObject.GetComponent<AISensors>();
		locomotionController = gameObject.GetComponent<AILocomotionController>();
		labelManager = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AILabelManager>();
		weaponController = gameObject.GetComponent<AIWeaponController>();
		health = gameObject.GetComponent<AIHealth>();
		animationController = gameObject.GetComponent<AIAnimationController>();
		behaviourController = gameObject.GetComponent<BehaviourController>();
	}

	void OnDrawGizmos(){
	}
}
