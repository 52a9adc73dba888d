using UnityEngine;
using Pathfinding;

/// 
/// Enables simple configuration of different options like nightvision and helmet straps for a single model
/// 
public class TantalusSpawnController : EnemySpawnController
{

	/// Whether to enable the nightvision mesh or not.
	private Nightvision nightvision;

	/// Whether to enable the helmet strap mesh or not.
	private HelmetStrap helmetStrap;

	/// Gets the nightvision option.
    public Nightvision Nightvision {
        get { return nightvision; }
    }

	/// Gets the helmet strap option.
    public HelmetStrap HelmetStrap {
        get { return helmetStrap; }
    }

	/// This method setups the options this model should use. The 
	/// possibility to set these is out of the Mexican Federale AI Mix 
	/// and Match system.
	public void MixAndMatch(Nightvision nightvision, HelmetStrap helmetStrap){
		// Stores both options before applying, because ApplyMixAndMatchOptions reads them through
		// the properties.
		this.nightvision = nightvision;
		this.helmetStrap = helmetStrap;
		
		ApplyMixAndMatchOptions();
	}
	
	/// Networked version of MixAndMatch. RPC can only call methods with simple parameters.
	[RPC]
	public void MixAndMatch(int nightvision, int helmetStrap){
		// Enum casts do not check the range, so an unknown int matches no case and leaves both
		// meshes in place.
		MixAndMatch((Nightvision)nightvision, (HelmetStrap)helmetStrap);
	}

	
	/// Applies the configurations by disabling some parts and enabling others.
	/// It searches the character for its nodes. Thus the Mesh's GameObjects 
	/// should be named after their file they were created in or an entirely
	/// different routine is needed to find the correct GameObjects.
	public void ApplyMixAndMatchOptions(){
		// Nightvision
		GameObject nightvisionGameObject = MiscUtils.SearchHierarchyForBone(transform, "Night_vision_scope").gameObject;
		// Enabled keeps the scope. Only Disabled removes it, and the removal cannot be undone.
		switch (Nightvision) {
			case global::Nightvision.Disabled:
				Destroy (nightvisionGameObject);
				break;
			case global::Nightvision.Enabled:
				break;
		}
		
		// helmet straps
		GameObject straps = MiscUtils.SearchHierarchyForBone(transform, "tape").gameObject;
		switch (HelmetStrap) {
			case global::HelmetStrap.Enabled:
				break;
			case global::HelmetStrap.Disabled:
				Destroy (straps);
				break;
		}
	}
}
