/*
 * Builds the look of a spawned police model from six appearance options by destroying unused child
 * meshes and swapping renderer materials. The int RPC overload casts its arguments to enums,
 * stores the phenotype and calls the enum overload. That overload stores the options and runs
 * ApplyMixAndMatchOptions once. ApplyMixAndMatchOptions finds each part by name with
 * MiscUtils.SearchHierarchyForBone. Only the armor and eyebrows may be missing, since every other
 * lookup is dereferenced at once. Each hair value gets its own material, and skin picks one of two
 * meshes: light tones stay on Skin, while dark tones move to Skin02.
 */
using UnityEngine;

public class FrenchPoliceSpawnController : EnemySpawnController {
	/// <summary>
	/// Held only for the Armor property; the model-building code here never reads it.
	/// </summary>
	private Armor armor;
	private Phenotype phenotype;
	
		private Mustache mustache;
		private Cap cap;
		private LowerBody lowerBody;
		private UpperBody upperBody;
		private Hair hair;
		private Skin skin;

	public Mustache Mustache { get { return mustache; } }
	public Cap Cap { get { return cap; } }
	public LowerBody LowerBody { get { return lowerBody; } }
	public UpperBody UpperBody { get { return upperBody; } }
	public Hair Hair { get { return hair; } }
	public Skin Skin { get { return skin; } }

	public Armor Armor {
		get {
			return armor;
		}
		set {
			armor = value;
		}
	}
	
	public Phenotype Phenotype	{
		get {
			return phenotype;
		}
		set {
			phenotype = value;
		}
	}
	
	/// <summary>
	/// The options must be stored before the apply step, which reads them back through the
	/// properties.
	/// </summary>
	public void MixAndMatch(Mustache mustache, Cap cap, LowerBody lowerBody, UpperBody upperBody, Hair hair, Skin skin){
		this.mustache = mustache;
		this.cap = cap;
		this.lowerBody = lowerBody;
		this.upperBody = upperBody;
		this.hair = hair;
		this.skin = skin;
		
		ApplyMixAndMatchOptions();
	}
	
	/// <summary>
	/// Network entry point. The ints are cast without range checks, so an unknown value skips its
	/// switch and leaves those parts untouched. Armor is not set here.
	/// </summary>
	[RPC]
	public void MixAndMatch(int mustache, int cap, int lowerBody, int upperBody, int hair, int skin, int phenotype)
	{	this.phenotype = (Phenotype)phenotype;
		MixAndMatch((Mustache)mustache, (Cap)cap, (LowerBody)lowerBody, (UpperBody)upperBody, (Hair)hair, (Skin)skin);
	}
	
	private void ApplyMixAndMatchOptions(){
		// Looked up before the switch because the hair switch later assigns the beard a material.
		// Destroy is deferred to the end of the frame, so that assignment still works after
		// Mustache.Disabled.
		GameObject beard = MiscUtils.SearchHierarchyForBone(transform, "Beard").gameObject;
		switch(Mustache){
			case Mustache.Disabled:
				Destroy(beard);
				break;
			case Mustache.Enabled:
				break;
		}
		// Only Cap.None removes Cap01; Cap1 and Cap2 keep the same object unchanged.
		GameObject cap1 = MiscUtils.SearchHierarchyForBone(transform, "Cap01").gameObject;
		switch(Cap){
			case Cap.None:
				Destroy(cap1);
				break;
			case Cap.Cap1:
				break;
			case Cap.Cap2:
				break;
		}
		GameObject lwrBodyShoes = MiscUtils.SearchHierarchyForBone(transform, "LwrBodyShoes").gameObject;
		GameObject lwrBodyBoots = MiscUtils.SearchHierarchyForBone(transform, "LwrBodyBoots").gameObject;
		// Keeps one footwear mesh; values other than Boots or Shoes keep both.
		switch(LowerBody){
			case LowerBody.Boots:
				Destroy(lwrBodyShoes);
			break;
			case LowerBody.Shoes:
				Destroy(lwrBodyBoots);
				break;
		}
		// Armor is the one optional upper-body part, hence the null checks before destroying it in
		// the cases below.
		Transform uprBodyArmorTransform = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyArmor");
		GameObject uprBodyArmor = null;
		if(uprBodyArmorTransform != null){
			uprBodyArmor = uprBodyArmorTransform.gameObject;
		}
		GameObject uprBodyJacket = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyJacket").gameObject;
		GameObject uprBodylongsleeve = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyLongsleeve").gameObject;
		GameObject uprBodyPullover = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyPullover").gameObject;
		GameObject uprBodyShortSleeve = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyShortSleeve").gameObject;
		GameObject uprBodyVest = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyVest").gameObject;
		// Each case keeps exactly one of the six upper-body meshes and destroys the other five.
		switch(UpperBody)
		{	case UpperBody.Armor:
				Destroy(uprBodyJacket);
				Destroy(uprBodylongsleeve);
				Destroy(uprBodyPullover);
				Destroy(uprBodyShortSleeve);
				Destroy(uprBodyVest);
				break;
			case UpperBody.Jacket:
				if(uprBodyArmorTransform != null) Destroy(uprBodyArmor);
				Destroy(uprBodylongsleeve);
				Destroy(uprBodyPullover);
				Destroy(uprBodyShortSleeve);
				Destroy(uprBodyVest);
				break;
			case UpperBody.LongSleeve:
				if(uprBodyArmorTransform != null) Destroy(uprBodyArmor);
				Destroy(uprBodyJacket);
				Destroy(uprBodyPullover);
				Destroy(uprBodyShortSleeve);
				Destroy(uprBodyVest);
				break;
			case UpperBody.Pullover:
				if(uprBodyArmorTransform != null) Destroy(uprBodyArmor);
				Destroy(uprBodyJacket);
				Destroy(uprBodylongsleeve);
				Destroy(uprBodyShortSleeve);
				Destroy(uprBodyVest);
				break;
			case UpperBody.ShortSleeve:
				if(uprBodyArmorTransform != null) Destroy(uprBodyArmor);
				Destroy(uprBodyJacket);
				Destroy(uprBodylongsleeve);
				Destroy(uprBodyPullover);
				Destroy(uprBodyVest);
				break;
			case UpperBody.Vest:
				if(uprBodyArmorTransform != null) Destroy(uprBodyArmor);
				Destroy(uprBodyJacket);
				Destroy(uprBodylongsleeve);
				Destroy(uprBodyPullover);
				Destroy(uprBodyShortSleeve);
				break;
		}
		// Eyebrows may be absent; hasEyebrows guards every eyebrow material change below.
		GameObject hairModel = MiscUtils.SearchHierarchyForBone(transform, "Hair").gameObject;
		GameObject eyebrowsModel = null;
		bool hasEyebrows = false;
		Transform eyebrowsTransform = MiscUtils.SearchHierarchyForBone(transform, "Eyebrows");
		if(eyebrowsTransform != null){
			eyebrowsModel = eyebrowsTransform.gameObject;
			hasEyebrows = true;
		}
		// Hair, beard and eyebrows always receive the same material. There is no default case, so
		// an unlisted value leaves all three as authored.
		switch(Hair)
		{	case Hair.Black:
				hairModel.renderer.material = AIMaterials.instance.hairBlack;
				beard.renderer.material = AIMaterials.instance.hairBlack;
				if(hasEyebrows){
					eyebrowsModel.renderer.material = AIMaterials.instance.hairBlack;
				}
				break;
			case Hair.Blond:
				hairModel.renderer.material = AIMaterials.instance.hairBlond;
				beard.renderer.material = AIMaterials.instance.hairBlond;
				if(hasEyebrows){
					eyebrowsModel.renderer.material = AIMaterials.instance.hairBlond;
				}
				break;
			case Hair.Red:
				hairModel.renderer.material = AIMaterials.instance.hairRed;
				beard.renderer.material = AIMaterials.instance.hairRed;
				if(hasEyebrows){
					eyebrowsModel.renderer.material = AIMaterials.instance.hairRed;
				}
				break;
			case Hair.CurlyBlack:
				hairModel.renderer.material = AIMaterials.instance.hairCurlyBlack;
				beard.renderer.material = AIMaterials.instance.hairCurlyBlack;
				if(hasEyebrows){
					eyebrowsModel.renderer.material = AIMaterials.instance.hairCurlyBlack;
				}
				break;
			case Hair.CurlyGrey:
				hairModel.renderer.material = AIMaterials.instance.hairCurlyGrey;
				beard.renderer.material = AIMaterials.instance.hairCurlyGrey;
				if(hasEyebrows){
					eyebrowsModel.renderer.material = AIMaterials.instance.hairCurlyGrey;
				}
				break;
		}
		// Both skin meshes are required. Light tones paint Skin and destroy Skin02, while dark
		// tones do the reverse; the eyes take the chosen material's texture in either case.
		GameObject skinModel = MiscUtils.SearchHierarchyForBone(transform, "Skin").gameObject;
		GameObject skin02 = MiscUtils.SearchHierarchyForBone(transform, "Skin02").gameObject;
		GameObject eyesModel = MiscUtils.SearchHierarchyForBone(transform, "Eyes").gameObject;
		switch(Skin)
		{	case Skin.Skin01:
				skinModel.renderer.material = AIMaterials.instance.skin01;
				eyesModel.renderer.material.mainTexture = AIMaterials.instance.skin01.mainTexture;
				Destroy(skin02);
				break;
			case Skin.Skin02:
				skinModel.renderer.material = AIMaterials.instance.skin02;
				eyesModel.renderer.material.mainTexture = AIMaterials.instance.skin02.mainTexture;
				Destroy(skin02);
				break;
			case Skin.Skin03:
				skinModel.renderer.material = AIMaterials.instance.skin03;
				eyesModel.renderer.material.mainTexture = AIMaterials.instance.skin03.mainTexture;
				Destroy(skin02);
				break;
			// For example, SkinDark01 gives Skin02 the skinDark01 material, copies that texture
			// onto the eyes, and then destroys the Skin mesh.
			case Skin.SkinDark01:
				skin02.renderer.material = AIMaterials.instance.skinDark01;
				eyesModel.renderer.material.mainTexture = AIMaterials.instance.skinDark01.mainTexture;
				Destroy(skinModel);
				break;
			case Skin.SkinDark02:
				skin02.renderer.material = AIMaterials.instance.skinDark02;
				eyesModel.renderer.material.mainTexture = AIMaterials.instance.skinDark02.mainTexture;
				Destroy(skinModel);
				break;
			case Skin.SkinDark03:
				skin02.renderer.material = AIMaterials.instance.skinDark03;
				eyesModel.renderer.material.mainTexture = AIMaterials.instance.skinDark03.mainTexture;
				Destroy(skinModel);
				break;
		}
	}
}
