using UnityEngine;
using Pathfinding;
using Pathfinding.RVO;

// # ENEMY HIERARCHY and OPTIONS # \\
////////////////////////////////////

// ENEMY
// 	-path_enemy_jointRoot
// 		-path_enemy_jointRoot
// 			-path_enemy_jointSpine1
// 				-path_enemy_jointSpine2
// 					-path_enemy_jointChest (MexicanFederaleSpawnController)
// 						-path_enemy_jointNeck
// 							-path_enemy_jointHead
// 								-Beard (! DISABLE) Upper body and head meshes These hide the face and beard
// 								-Cap01	(Disable/Destroy NOT using, this head model is completely different form the other, like a bar on the side)
// 								-Cap02  (Disable/Destroy NOT using)
// 								-Eyebrows (! not used unless balaclava or beard)
// 								-Hair (! DESTROY NOT normal hair) female head model, use hide the others
// 								-Skin (! hide using)
// 								-Skin02 (! hide using)
// 							-UpprBodyArmor
// 							-UpprBodyJacket
// 							-UpprBodyLongsleeve
// 							-UpprBodyPullover
// 							-UpprBodyShortSleeve
// 							-UpprBodyVest
public class MexicanFederaleSpawnController : EnemySpawnController
{
	/// The phenotype of the model. Currently there is only one.
	private Phenotype phenotype;
	/// Whether to disable the IBA_Bulletproof Vest mesh as a wearable armor (the upper human body stays!).
	private Armor armor;
	
	/// Whether to disable the "Beard" mesh including the upper body and head meshes. This hides the face and beard.
	private Mustache mustache;
	
	/// Whether to disable the left head model (because they are quite different).
	private Cap cap;
	
	/// Whether to disable the mesh "LwrBodyBoots" or the "LwrBodyShoes" mesh.
	private LowerBody lowerBody;
	
	/// Whether to disable one of the five upper body meshes.
	private UpperBody upperBody;
	
	/// Which hair mesh to use.
	private FederaleHair hair;
	
	/// The skin colour.
	private FederaleSkin skin;
	
	/// <summary>
	/// Empty constructor. Options are only filled in through MixAndMatch.
	/// </summary>
	public MexicanFederaleSpawnController()
	{
		
	}
	
	/// Gets the phenotype of this Mexican Federale. (the class is implicitly also seperated by phenotype, but it is handier for now to pass on two classes)
	/// The phenotype is set by the RPC called parent class constructor.
	public Phenotype Phenotype{
		get { return phenotype; }
		set { phenotype = value; }
	}
	
	/// Gets the armor of this Mexican Federale. Like the phenotype it is set by the RPC called method of the parent RemoteSpawnController class
	public Armor Armor{
		get { return armor; }
		set { armor = value;}
	}
	
	/// Gets the mustache configuration.
	public Mustache Mustache{
		get { return mustache; }
	}
	
	/// Gets the the cap configuration.
	public Cap Cap{
		get { return cap; }
	}
	
	/// Gets the lower body configuration. Either boots or shoes.
	public LowerBody LowerBody{
		get { return lowerBody; }
	}
	
	/// Gets the decicion about itwo use armor, a jacket or comparable upper body cloathing.
	public UpperBody UpperBody{
		get { return upperBody; }
	}
	
	/// Gets befined hair. Normal, curly or bald.
	public FederaleHair Hair{
		get { return hair; }
	}
	
	/// Gets the skin tone.
	public FederaleSkin Skin{
		get { return skin; }
	}
	
	/// This method setups the options this Mexican Federale should use. The 
	/// possibility to set these is out of the Mexican Federale AI Mix 
	/// and Match system.
	public void MixAndMatch(Mustache mustache, Cap cap, LowerBody lowerBody, UpperBody upperBody, FederaleHair hair, FederaleSkin skin){
		// This overload only stores the options. Nothing changes on the model until
		// ApplyMixAndMatchOptions runs, and only the RPC overload calls it.
		this.mustache = mustache;
		this.cap = cap;
		this.lowerBody = lowerBody;
		this.upperBody = upperBody;
		this.hair = hair;
		this.skin = skin;
	}
	
	/// Networked version of MixAndMatch. RPC can only call methods with simple parameters.
	[RPC]
	public void MixAndMatch(int mustache, int cap, int lowerBody, int upperBody, int hair, int skin, int phenotype){
		// Phenotype is taken from the RPC before the options are applied, so it is already set
		// when the meshes are chosen.
		this.phenotype = (Phenotype)phenotype;
		
		MixAndMatch((Mustache)mustache, (Cap)cap, (LowerBody)lowerBody, (UpperBody)upperBody, (FederaleHair)hair, (FederaleSkin)skin);
		// This call is made here and not inside the typed overload, so a local caller of that
		// overload must apply the options itself.
		ApplyMixAndMatchOptions();
	}
	
	/// Applies the configurations by disabling some parts and enabling others.
	/// It searches the character for its nodes. Thus the Mesh's GameObjects 
	/// should be named after their file they were created in or an entirely
	/// different routine is needed to find the correct GameObjects.
	/// Every mesh is set to be Destroyed but can also be Deactivated to enable 
	/// an instantanious switch later in the game (annoying MeshRenderer problems?).
	public void ApplyMixAndMatchOptions(){
		// Mustache
		GameObject mustacheGameObject = MiscUtils.SearchHierarchyForBone(transform, "Beard").gameObject;
		// mustacheGameObject is used again below for the hair material. Destroy is deferred until
		// the end of the frame, so the reference can still be reached inside this method.
		switch (Mustache) {
			case global::Mustache.Disabled:
				Destroy (mustacheGameObject);
				break;
			case global::Mustache.Enabled:
				break;
		}
		
		// Cap
		GameObject capGameObject01 = MiscUtils.SearchHierarchyForBone(transform, "Cap01").gameObject;
		GameObject capGameObject02 = MiscUtils.SearchHierarchyForBone(transform, "Cap02").gameObject;
		
		// At most one of the two caps is kept. For example, Cap1 keeps Cap01 and removes Cap02.
		switch (Cap) {
			case global::Cap.None:
				Destroy (capGameObject01);
				Destroy (capGameObject02);
				break;
			case global::Cap.Cap1:
				Destroy(capGameObject02);
				break;
			case global::Cap.Cap2:
				Destroy(capGameObject01);
				break;
		}
		
		// Lower Body
		GameObject lowerBodyGameObject01 = MiscUtils.SearchHierarchyForBone(transform, "LwrBodyShoes").gameObject;
		GameObject lowerBodyGameObject02 = MiscUtils.SearchHierarchyForBone(transform, "LwrBodyBoots").gameObject;
		
		switch (LowerBody) {
			case global::LowerBody.Boots:
				Destroy (lowerBodyGameObject01);
				break;
			case global::LowerBody.Shoes:
				Destroy (lowerBodyGameObject02);
				break;
		}
		
		// Upper Body
		Transform armorTransform = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyArmor");
		GameObject armorGameObject = null;
		// The armor node may be absent from the model. Every branch that removes it checks for
		// null first, and the Armor case keeps it if present.
		if (armorTransform != null){
			armorGameObject = armorTransform.gameObject;
		}
		
		// Unlike the armor node, these nodes are dereferenced directly, so they must exist on the
		// model.
		GameObject jacketGameObject = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyJacket").gameObject;
		GameObject longSleeveGameObject = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyLongsleeve").gameObject;
		GameObject pulloverGameObject = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyPullover").gameObject;
		GameObject shortSleeveGameObject = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyShortSleeve").gameObject;
		GameObject vestGameObject = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyVest").gameObject;
		
		// Each choice keeps exactly one upper-body mesh and destroys the other five.
		switch (UpperBody) {
			case global::UpperBody.Armor:
				Destroy (jacketGameObject);
				Destroy (longSleeveGameObject);
				Destroy (pulloverGameObject);
				Destroy (shortSleeveGameObject);
				Destroy (vestGameObject);
				break;
			case global::UpperBody.Jacket:
				if (armorTransform != null) {
					Destroy(armorGameObject);	
				}
				Destroy (longSleeveGameObject);
				Destroy (pulloverGameObject);
				Destroy (shortSleeveGameObject);
				Destroy (vestGameObject);
				break;
			case global::UpperBody.LongSleeve:
				if (armorTransform != null) {
					Destroy(armorGameObject);	
				}
				Destroy (jacketGameObject);
				Destroy (pulloverGameObject);
				Destroy (shortSleeveGameObject);
				Destroy (vestGameObject);
				break;
			case global::UpperBody.Pullover:
				if (armorTransform != null) {
					Destroy(armorGameObject);	
				}
				Destroy (jacketGameObject);
				Destroy (longSleeveGameObject);
				Destroy (shortSleeveGameObject);
				Destroy (vestGameObject);
				break;
			case global::UpperBody.ShortSleeve:
				if (armorTransform != null) {
					Destroy(armorGameObject);	
				}
				Destroy (jacketGameObject);
				Destroy (longSleeveGameObject);
				Destroy (pulloverGameObject);
				Destroy (vestGameObject);
				break;
			case global::UpperBody.Vest:
				if (armorTransform != null) {
					Destroy(armorGameObject);	
				}
				Destroy (jacketGameObject);
				Destroy (longSleeveGameObject);
				Destroy (pulloverGameObject);
				Destroy (shortSleeveGameObject);
				break;
		};
		
		// Hair 
		// (because the skin textures have all to be doubled to cut the textures UVs from head to neck 
		// seam in photoshop my solution was to seperate the skin materials each in a different mesh, 
		// so that eighter the male or female material and their colours can be seperately changed. (also the female head has another topology due to no hairline))
		GameObject hairGameObject = MiscUtils.SearchHierarchyForBone(transform, "Hair").gameObject;
		
		GameObject eyebrowsGameObject = null;
		bool eyebrowsUsed = false;
		// Eyebrows are optional on the model. When the node is missing, eyebrowsUsed stays false
		// and the eyebrow material steps are skipped.
		Transform eyebrowsTransform = MiscUtils.SearchHierarchyForBone(transform, "Eyebrows");
		if (eyebrowsTransform != null){
			eyebrowsGameObject = eyebrowsTransform.gameObject;
			eyebrowsUsed = true;
		}
		
		// The hair, mustache and eyebrows share one material so they always match. A bald guard
		// still gets the normal material on the mustache and eyebrows.
		switch (Hair) {
		case FederaleHair.Normal:
			hairGameObject.renderer.material = AIMaterials.instance.federaleHairNormal;
			mustacheGameObject.renderer.material = AIMaterials.instance.federaleHairNormal;
			if (eyebrowsUsed){
				eyebrowsGameObject.renderer.material = AIMaterials.instance.federaleHairNormal;
			}
			break;
		case FederaleHair.Curly:
			hairGameObject.renderer.material = AIMaterials.instance.federaleHairCurly;
			mustacheGameObject.renderer.material = AIMaterials.instance.federaleHairCurly;
			if (eyebrowsUsed){
				eyebrowsGameObject.renderer.material = AIMaterials.instance.federaleHairCurly;
			}
			break;
		case FederaleHair.Bald:
			Destroy (hairGameObject);
			mustacheGameObject.renderer.material = AIMaterials.instance.federaleHairNormal;
			if (eyebrowsUsed){
				eyebrowsGameObject.renderer.material = AIMaterials.instance.federaleHairNormal;
			}
			break;
		};
		
		// skin textures (an entirely new surface and material is needed for each)
		GameObject skinMan = MiscUtils.SearchHierarchyForBone(transform, "Skin").gameObject;
		GameObject skinWoman = MiscUtils.SearchHierarchyForBone(transform, "Skin02").gameObject;
		
		// The skin choice picks a mesh rather than a material: Light keeps "Skin" and Dark keeps
		// "Skin02".
		switch (Skin) {
			case global::FederaleSkin.Light:
				Destroy (skinWoman);
				break;
			case global::FederaleSkin.Dark:
				Destroy (skinMan);
				break;
		}
	}
}
