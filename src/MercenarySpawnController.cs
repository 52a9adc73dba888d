using UnityEngine;
using Pathfinding;

/// 
/// Enables simple configuration of different options like mustache, hat etc for a single mercenary model
/// 
public class MercenarySpawnController : EnemySpawnController
{
	private MercenaryType mercenaryType;
	private Race race;
	private Face face;

	/// Whether to enable the hat mesh or not.
	private Hat hat;

	/// Whether to enable the glasses mesh or not.
	private Glasses glasses;
	
	/// Whether to enable the upright hair mesh or not.
	private Haircut haircut;
	
	/// Whether to enable the helmet strap mesh or not.
	private HelmetStrap helmetStrap;
	
	// Conveniance property for passing the type of Mercenary
	public MercenaryType MercenaryType{
		get { return mercenaryType; }
	}
	
	public Race Race{
		get { return race; }
		set { race = value;}
	}
	
	public Face Face{
		get { return face; }
	}
	
	public Hat Hat{
		get { return hat; }
	}

	public Glasses Glasses{
		get { return glasses; }
	}

	public Haircut Haircut{
		get { return haircut; }
	}

	public HelmetStrap HelmetStrap{
		get { return helmetStrap; }
	}


	/// This method setups the options this Mercenary should use. The 
	/// possibility to set these is out of the Mexican Federale AI Mix 
	/// and Match system.
	public void MixAndMatch(MercenaryType mercenaryType, Face face, Hat hat, Glasses glasses, Haircut haircut, HelmetStrap helmetStrap){
		// Stores every option before applying, because ApplyMixAndMatchOptions reads the
		// properties and not the arguments.
		this.mercenaryType = mercenaryType;
		this.face = face;
		this.hat = hat;
		this.glasses = glasses;
		this.haircut = haircut;
		this.helmetStrap = helmetStrap;
		
		// Parts are removed with Destroy and not deactivated, so applying a second time cannot
		// bring a removed part back.
		ApplyMixAndMatchOptions();
	}
	
	/// Networked version of MixAndMatch. RPC can only call methods with simple parameters.
	[RPC]
	public void MixAndMatch(int mercenaryType, int face, int hat, int glasses, int haircut, int helmetStrap){
		// Enum casts do not check the range, so an int that matches no member falls through every
		// switch and leaves that part of the model unchanged.
		MixAndMatch((MercenaryType)mercenaryType, (Face)face, (Hat)hat, (Glasses)glasses, (Haircut)haircut, (HelmetStrap)helmetStrap);
	}
	
	/// Applies the configurations by disabling some parts and enabling others.
	/// It searches the character for its nodes. Thus the Mesh's GameObjects 
	/// should be named after their file they were created in or an entirely
	/// different routine is needed to find the correct GameObjects.
	public void ApplyMixAndMatchOptions(){
		// only one beard is used, beard01
		GameObject beard = MiscUtils.SearchHierarchyForBone(transform, "beard01").gameObject;
		
		// skins are 3, head is shaven
		GameObject skinHead = MiscUtils.SearchHierarchyForBone(transform, "Skin").gameObject;
		// Every name looked up here is dereferenced with .gameObject straight away, so each of
		// these nodes must exist on every mercenary model.
		GameObject skinBalaclava = MiscUtils.SearchHierarchyForBone(transform, "SkinBalaclava").gameObject;
		
		// model used for balaclava faces, eyebrows included
		GameObject balaclava = MiscUtils.SearchHierarchyForBone(transform, "Balaclava").gameObject;
		// eyebrows for the normal faces
		GameObject eyebrows = MiscUtils.SearchHierarchyForBone(transform, "Eyebrows").gameObject;
		
		// Each face keeps exactly one skin mesh: the balaclava face keeps SkinBalaclava and the
		// others keep Skin.
		switch (Face) {
		case global::Face.Balaclava:
			Destroy(beard);
			Destroy(skinHead);
			Destroy(eyebrows);
			break;
		case global::Face.Beard:
			Destroy(skinBalaclava);
			Destroy(balaclava);
			break;
		case global::Face.Shaven:
			Destroy(beard);
			Destroy(skinBalaclava);
			Destroy(balaclava);
			break;
		}
		
		// Only the Light model is searched for "Cap", so the Hat option has no effect on other
		// mercenary types.
		if(MercenaryType == MercenaryType.Light)
		{
			// Hat
			GameObject hatGameObject = MiscUtils.SearchHierarchyForBone(transform, "Cap").gameObject;
			switch (Hat) {
				case global::Hat.Disabled:
					Destroy(hatGameObject);
					break;
				case global::Hat.Enabled:
					break;
			}
		}

		if(MercenaryType == MercenaryType.Light)
		{
			//Glasses
			GameObject glasses = MiscUtils.SearchHierarchyForBone(transform, "Glasses").gameObject;


			// On the Light model a single "Glasses" node serves every non-None choice, so Shades,
			// Goggles and GogglesHelmet all look the same there.
			switch(Glasses)
			{
			case global::Glasses.None:
				Destroy(glasses);
				break;
			case global::Glasses.Shades:
				break;
			case global::Glasses.Goggles:
				break;
			case global::Glasses.GogglesHelmet:
				break;
			}
		}
		else if(MercenaryType == MercenaryType.Heavy)
		{
			//Glasses
			GameObject glasses01 = MiscUtils.SearchHierarchyForBone(transform, "Glasses01").gameObject;
			GameObject goggles = MiscUtils.SearchHierarchyForBone(transform, "Goggles").gameObject;
			GameObject gogglesHelmet = MiscUtils.SearchHierarchyForBone(transform, "GogglesHelmet").gameObject;

			// Each Heavy glasses choice keeps exactly one of the three nodes, and None removes all
			// of them.
			switch(Glasses)
			{
			case global::Glasses.Shades:
				Destroy(goggles);
				Destroy(gogglesHelmet);
				break;
			case global::Glasses.Goggles:
				Destroy(glasses01);
				Destroy(gogglesHelmet);
				break;
			case global::Glasses.GogglesHelmet:
				Destroy(glasses01);
				Destroy(goggles);
				break;
			case global::Glasses.None:
				Destroy(glasses01);
				Destroy(goggles);
				Destroy(gogglesHelmet);
				break;
			}
		}

		// Only the Light model uses Haircut and only the Heavy model uses HelmetStrap.
		if(MercenaryType == MercenaryType.Light)
		{
			// hair
			GameObject haircutNode = MiscUtils.SearchHierarchyForBone(transform, "Hair01").gameObject;
			
			// Balaclava hides the hair
			if (Face == global::Face.Balaclava) {
				// The balaclava case ignores Haircut, so even a Mohawk is removed.
				Destroy (haircutNode);
			} else {
				switch (Haircut) {
					case global::Haircut.Mohawk:
						break;
					case global::Haircut.Bald:
						Destroy(haircutNode);
						break;
				}
			}
		}
		else if(MercenaryType == MercenaryType.Heavy)
		{
			// helmet straps
			GameObject heavyStraps = MiscUtils.SearchHierarchyForBone(transform, "tape").gameObject;

			switch(HelmetStrap)
			{
			case global::HelmetStrap.Enabled:
				break;
			case global::HelmetStrap.Disabled:
				Destroy(heavyStraps);
				break;
			}
		};
	}
}
