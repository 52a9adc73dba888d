/*
 * Builds a mercenary's look from face, hat, glasses and haircut options by destroying child parts
 * that are not needed. The int RPC overload casts to enums and calls the enum overload, which
 * stores the choices and runs ApplyMixAndMatchOptions. Every part looked up there must exist,
 * because each lookup is dereferenced at once.
 */
using UnityEngine;

public class MercenaryFrenchSpawnController : EnemySpawnController {
	private Face face;
	private Hat hat;
	private bool glasses;
	private Haircut haircut;
	
	public Face Face { get { return face; } }
	public Hat Hat { get { return hat; } }
	public bool Glasses { get { return glasses; } }
	public Haircut Haircut { get { return haircut; } }
	
	public void MixAndMatch(Face face, Hat hat, bool glasses, Haircut haircut){
		this.face = face;
		this.hat = hat;
		this.glasses = glasses;
		this.haircut = haircut;
		
		ApplyMixAndMatchOptions();
	}
	
	[RPC]
	public void MixAndMatch(int face, int hat, bool glasses, int haircut)
	{	MixAndMatch((Face)face, (Hat)hat, glasses, (Haircut)haircut);
	}
	
	public void ApplyMixAndMatchOptions(){
		GameObject beard = MiscUtils.SearchHierarchyForBone(transform, "beard01").gameObject;
		GameObject skin = MiscUtils.SearchHierarchyForBone(transform, "Skin").gameObject;
		GameObject skinBalaclava = MiscUtils.SearchHierarchyForBone(transform, "SkinBalaclava").gameObject;
		GameObject balaclava = MiscUtils.SearchHierarchyForBone(transform, "Balaclava").gameObject;
		GameObject eyebrows = MiscUtils.SearchHierarchyForBone(transform, "Eyebrows").gameObject;
		// Balaclava removes the bare skin, beard and eyebrows; the other two faces remove the
		// balaclava and its skin, and Shaven also drops the beard.
		switch(Face){
			case Face.Balaclava:
				Destroy(beard);
				Destroy(skin);
				Destroy(eyebrows);
				break;
			case Face.Beard:
				Destroy(skinBalaclava);
				Destroy(balaclava);
				break;
			case Face.Shaven:
				Destroy(beard);
				Destroy(skinBalaclava);
				Destroy(balaclava);
				break;
		}
		// This holds the Cap child; only Hat.Disabled removes it.
		GameObject mohawk = MiscUtils.SearchHierarchyForBone(transform, "Cap").gameObject;
		switch(Hat){
			case Hat.Disabled:
				Destroy(mohawk);
				break;
			case Hat.Enabled:
				break;
		}
		GameObject glasses_transform = MiscUtils.SearchHierarchyForBone(transform, "Glasses").gameObject;
		if(!Glasses){
			Destroy(glasses_transform);
		}
		GameObject hair = MiscUtils.SearchHierarchyForBone(transform, "Hair01").gameObject;
		// A balaclava always removes Hair01 and returns early, so Haircut has no effect for that
		// face.
		if(Face == Face.Balaclava)
		{	Destroy(hair);
			return;
		}
		
		switch(Haircut){
			case Haircut.Mohawk:
				break;
			case Haircut.Bald:
				Destroy(hair);
				break;
		}
		
	}
}
