using UnityEngine;
using Pathfinding;

/// 
/// Enables simple configuration of different options like equipment, hair etc for a single party guard model
/// 
public class PartyGuardSpawnController : EnemySpawnController
{
	/// Whether to enable the equipment mesh or not.
	private PartyGuardEquipment equipment;

	/// Which hair mesh to use.
	private PartyGuardHair hair;

	/// Whether to enable the goatee mesh or not.
	private PartyGuardBeard beard;
	
	/// Which hair material to use.
	private PartyGuardHairColor hairColor;

	/// Gets this Party Guards equipment. (visuall appearance)
    public PartyGuardEquipment Equipment {
        get { return equipment; }
    }

	/// Gets this Party Guards hair.
    public PartyGuardHair Hair {
        get { return hair; }
    }

	/// Gets this Party Guards beard decision.
    public PartyGuardBeard Beard {
        get { return beard; }
    }
	
	/// Gets this Party Guards hair color. (mainly graffitti there for a visuall variation)
    public PartyGuardHairColor HairColor {
        get { return hairColor; }
    }


	/// This method setups the options this Party Guard should use. The 
	/// possibility to set these is out of the Mexican Federale AI Mix 
	/// and Match system.
	public void MixAndMatch(PartyGuardEquipment equipment, PartyGuardHair hair, PartyGuardBeard beard, PartyGuardHairColor hairColor){
		// Stores all four options before applying, because ApplyMixAndMatchOptions reads them
		// through the properties.
		this.equipment = equipment;
		this.hair = hair;
		this.beard = beard;
		this.hairColor = hairColor;
		
		ApplyMixAndMatchOptions();
	}
	
	/// Networked version of MixAndMatch. RPC can only call methods with simple parameters.
	[RPC]
	public void MixAndMatch(int equipment, int hair, int beard, int hairColor){
		MixAndMatch((PartyGuardEquipment)equipment, (PartyGuardHair)hair, (PartyGuardBeard)beard, (PartyGuardHairColor)hairColor);
	}

	private void ApplyMixAndMatchOptions(){
		// Equipment
		GameObject equipmentGameObject = MiscUtils.SearchHierarchyForBone(transform, "Equipment").gameObject;
		switch (Equipment) {
			case global::PartyGuardEquipment.Disabled:
				Destroy (equipmentGameObject);
				break;
			case global::PartyGuardEquipment.Enabled:
				break;
		}
		
		// Hair
		GameObject hairGameObject1 = MiscUtils.SearchHierarchyForBone(transform, "Hair01").gameObject;
		GameObject hairGameObject2 = MiscUtils.SearchHierarchyForBone(transform, "Hair02").gameObject;
		// Hair01 is the mohawk mesh and Hair02 is the full hair mesh. Each choice keeps at most
		// one of them.
		switch (Hair) {
		case global::PartyGuardHair.Full:
			Destroy (hairGameObject1);
			break;
		case global::PartyGuardHair.Mohawk:
			Destroy (hairGameObject2);
			break;
		case global::PartyGuardHair.Bald:
			Destroy (hairGameObject1);
			Destroy (hairGameObject2);
			break;
		}

		// Beard
		GameObject beardGameObject = MiscUtils.SearchHierarchyForBone(transform, "Goatee").gameObject;
		
		switch (Beard) {
		case global::PartyGuardBeard.Disabled:
			Destroy (beardGameObject);
			break;
		case global::PartyGuardBeard.Enabled:
			break;
		}
		
		// Only the full hair (Hair02) is recoloured. Hair colour is ignored for Mohawk and Bald,
		// so Hair01 keeps its authored material.
		if (Hair == global::PartyGuardHair.Full) {
			switch (HairColor) {
				case global::PartyGuardHairColor.Black:
					hairGameObject2.renderer.material = AIMaterials.instance.partyGuardHairBlack;
					break;
				case global::PartyGuardHairColor.Blond:
					hairGameObject2.renderer.material = AIMaterials.instance.partyGuardHairBlond;
					break;
				case global::PartyGuardHairColor.Brown:
					hairGameObject2.renderer.material = AIMaterials.instance.partyGuardHairBrown;
					break;
			}
		}
	}
}
