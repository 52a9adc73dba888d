/*
 * Holds hair and skin materials assigned in the inspector and exposes them through a static
 * instance set in Awake; with more than one instance, the last to wake replaces the others.
 */
using UnityEngine;

public class AIMaterials : MonoBehaviour {
	public static AIMaterials instance;

	//hair materials
	public Material hairBlack;
	public Material hairBlond;
	public Material hairRed;
	public Material hairCurlyBlack;
	public Material hairCurlyGrey;

	//skin materials
	public Material skin01;
	public Material skin02;
	public Material skin03;
	public Material skinDark01;
	public Material skinDark02;
	public Material skinDark03;

	//male materials
	public Material partyGuardHairBlack;
	public Material partyGuardHairBlond;
	public Material partyGuardHairBrown;
	public Material federaleHairNormal;
	public Material federaleHairCurly;

	void Awake(){
		instance = this;
	}

}
