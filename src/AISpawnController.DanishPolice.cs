/*
 * Builds the look of a spawned police model from six appearance options by destroying unused child
 * meshes and swapping renderer materials. The int RPC overload casts its arguments to enums,
 * stores the phenotype and calls the enum overload. That overload stores the six options and then
 * runs ApplyMixAndMatchOptions once. ApplyMixAndMatchOptions reads the options back through the
 * properties and finds each part by name with MiscUtils.SearchHierarchyForBone. Only the armor and
 * eyebrows may be missing; every other lookup is dereferenced at once, so the prefab must contain
 * those named children.
 */
using UnityEngine;

public class DanishPoliceSpawnController : EnemySpawnController {
	/// <summary>
	/// Held only for the Armor property; nothing in this class reads it when building the model.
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
	/// The fields must be set before ApplyMixAndMatchOptions runs, because that method reads them
	/// through the Mustache, Cap and other properties.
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
	/// Network entry point. The ints are cast to the enums without range checks, so a value outside
	/// every case falls through its switch and leaves those parts as authored. Armor is not set
	/// here.
	/// </summary>
	[RPC]
	public void MixAndMatch(int mustache, int cap, int lowerBody, int upperBody, int hair, int skin, int phenotype)
	{	this.phenotype = (Phenotype)phenotype;
		MixAndMatch((Mustache)mustache, (Cap)cap, (LowerBody)lowerBody, (UpperBody)upperBody, (Hair)hair, (Skin)skin);
	}
	
	private void ApplyMixAndMatchOptions(){
		// Fetched first because the hair switch below also recolors the beard. Unity's Destroy is
		// deferred to the end of the frame, so a beard removed here can still take a material
		// later in this method.
		GameObject beard = MiscUtils.SearchHierarchyForBone(transform, "Beard").gameObject;
		switch(Mustache){
			case Mustache.Disabled:
				Destroy(beard);
				break;
			case Mustache.Enabled:
				break;
		}
		// Only Cap.None changes the model; Cap1 and Cap2 both keep the single Cap01 object as it
		// is.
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
		// Keeps one of the two footwear meshes; any value other than Boots or Shoes leaves both in
		// place.
		switch(LowerBody){
			case LowerBody.Boots:
				Destroy(lwrBodyShoes);
			break;
			case LowerBody.Shoes:
				Destroy(lwrBodyBoots);
				break;
		}
		// The armor part is optional, so it is null-checked here and again before each Destroy
		// below; every other upper-body part is required.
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
		// Each case keeps exactly one of the six upper-body pieces and destroys the other five.
		// For example, Vest destroys the armor, jacket, long sleeve, pullover and short sleeve
		// pieces.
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
		// Hair, beard and eyebrows share one hair material; eyebrows are optional and tracked with
		// hasEyebrows.
		GameObject hairModel = MiscUtils.SearchHierarchyForBone(transform, "Hair").gameObject;
		GameObject eyebrowsModel = null;
		bool hasEyebrows = false;
		Transform eyebrowsTransform = MiscUtils.SearchHierarchyForBone(transform, "Eyebrows");
		if(eyebrowsTransform != null){
			eyebrowsModel = eyebrowsTransform.gameObject;
			hasEyebrows = true;
		}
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
				if(hasEyebrows) eyebrowsModel.renderer.material = AIMaterials.instance.hairBlond;
				break;
			case Hair.Red:
				hairModel.renderer.material = AIMaterials.instance.hairRed;
				beard.renderer.material = AIMaterials.instance.hairRed;
				if(hasEyebrows) eyebrowsModel.renderer.material = AIMaterials.instance.hairRed;
				break;
			// Both curly styles and any unlisted value remove the hair mesh entirely and fall back
			// to black for the beard and eyebrows.
			case Hair.CurlyBlack:case Hair.CurlyGrey:
			default:
				Destroy(hairModel);
				beard.renderer.material = AIMaterials.instance.hairBlack;
				if(hasEyebrows){
					eyebrowsModel.renderer.material = AIMaterials.instance.hairBlack;
				}
				break;
		}
		// Each dark skin value reuses the material of its light counterpart on the Skin mesh; for
		// example, SkinDark02 puts skin02 on Skin. The Skin02 object is destroyed in every listed
		// case.
		GameObject skinModel = MiscUtils.SearchHierarchyForBone(transform, "Skin").gameObject;
		GameObject skin02 = MiscUtils.SearchHierarchyForBone(transform, "Skin02").gameObject;
		GameObject eyesModel = MiscUtils.SearchHierarchyForBone(transform, "Eyes").gameObject;
		switch(Skin)
		{	case Skin.Skin01: case Skin.SkinDark01:
				skinModel.renderer.material = AIMaterials.instance.skin01;
				// Only the eyes' texture is replaced, so the eyes keep their own material
				// settings; reading renderer.material gives this renderer its own material
				// instance.
				eyesModel.renderer.material.mainTexture = AIMaterials.instance.skin01.mainTexture;
				Destroy(skin02);
				break;
			case Skin.Skin02:case Skin.SkinDark02:
				skinModel.renderer.material = AIMaterials.instance.skin02;
				eyesModel.renderer.material.mainTexture = AIMaterials.instance.skin02.mainTexture;
				Destroy(skin02);
				break;
			case Skin.Skin03:case Skin.SkinDark03:
				skinModel.renderer.material = AIMaterials.instance.skin03;
				eyesModel.renderer.material.mainTexture = AIMaterials.instance.skin03.mainTexture;
				Destroy(skin02);
				break;
		}
	}
}
