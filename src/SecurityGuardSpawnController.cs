using UnityEngine;
using Pathfinding;

// # ENEMY HIERARCHY and OPTIONS # \\
////////////////////////////////////

// ENEMY
// 	-path_enemy_jointRoot
// 		-path_enemy_jointRoot
// 			-path_enemy_jointSpine1
// 				-path_enemy_jointSpine2
// 					-path_enemy_jointChest (SecurityGuardSpawnController)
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
public class SecurityGuardSpawnController : EnemySpawnController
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
	private Hair hair;
	
	/// The skin colour.
	private Skin skin;
	
	/// <summary>
	/// Empty constructor. Options are only filled in through MixAndMatch.
	/// </summary>
	public SecurityGuardSpawnController()
	{
		
	}

	/// Gets the phenotype of this Security Guard. (the class is implicitly also seperated by phenotype, but it is handier for now to pass on two classes)
	/// The phenotype is set by the RPC called parent class constructor.
	public Phenotype Phenotype{
		get { return phenotype; }
		set { phenotype = value; }
	}
	
	/// Gets the armor of this Security Guard. Like the phenotype it is set by the RPC called method of the parent RemoteSpawnController class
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
		set { upperBody = value; }
	}
	
	/// Gets befined hair. Normal, curly or bald.
	public Hair Hair{
		get { return hair; }
	}
	
	/// Gets the skin tone.
	public Skin Skin{
		get { return skin; }
	}
	
	/// This method setups the options this Security Guard should use. The 
	/// possibility to set these is out of the Mexican Federale AI Mix 
	/// and Match system.
	public void MixAndMatch(Mustache mustache, Cap cap, LowerBody lowerBody, UpperBody upperBody, Hair hair, Skin skin){
		this.mustache = mustache;
		this.cap = cap;
		this.lowerBody = lowerBody;
		this.upperBody = upperBody;
		this.hair = hair;
		this.skin = skin;
		
		ApplyMixAndMatchOptions();
	}
	
	/// Networked version of MixAndMatch. RPC can only call methods with simple parameters.
	[RPC]
	public void MixAndMatch(int mustache, int cap, int lowerBody, int upperBody, int hair, int skin, int phenotype, int armor){
		// Phenotype and armor are stored only here. The typed overload leaves them unchanged, and
		// ApplyMixAndMatchOptions does not read them.
		this.phenotype = (Phenotype)phenotype;
		this.armor = (Armor)armor;
		
		MixAndMatch((Mustache)mustache, (Cap)cap, (LowerBody)lowerBody, (UpperBody)upperBody, (Hair)hair, (Skin)skin);
	}
	
	/// Applies the configurations by disabling some parts and enabling others.
	/// It searches the character for its nodes. Thus the Mesh's GameObjects 
	/// should be named after their file they were created in or an entirely
	/// different routine is needed to find the correct GameObjects.
	/// Every mesh is set to be Destroyed but can also be Deactivated to enable 
	/// an instantanious switch later in the game (annoying MeshRenderer problems?).
	private void ApplyMixAndMatchOptions(){

		// Weapon holstering 
		Transform holsteredGunTransform = MiscUtils.SearchHierarchyForBone(transform, "HolsteredGun");
		// The holstered gun is optional. The weapon controller gets its model only when the node
		// exists, and this happens before any parts are removed.
		if (holsteredGunTransform != null) {
			GetComponent<AIWeaponController>().HolsteredGunModel = holsteredGunTransform.gameObject;
		}
		
		// Mustache
		GameObject mustacheGameObject = MiscUtils.SearchHierarchyForBone(transform, "Beard").gameObject;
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
		// The armor node may be absent. Every branch checks for null before touching it.
		GameObject armorGameObject = null;
		if (armorTransform != null){
			armorGameObject = armorTransform.gameObject;
		}
		
		GameObject jacketGameObject = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyJacket").gameObject;
		GameObject longSleeveGameObject = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyLongsleeve").gameObject;
		GameObject pulloverGameObject = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyPullover").gameObject;
		GameObject shortSleeveGameObject = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyShortSleeve").gameObject;
		GameObject vestGameObject = MiscUtils.SearchHierarchyForBone(transform, "UpprBodyVest").gameObject;
		
		// Each choice keeps exactly one upper-body mesh. Armor is only deactivated, not destroyed,
		// so it can be switched back on later.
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
					// SetActive(false) keeps the armor object alive, unlike the Destroy calls on
					// the other meshes.
					armorGameObject.SetActive(false);
				}
				Destroy (longSleeveGameObject);
				Destroy (pulloverGameObject);
				Destroy (shortSleeveGameObject);
				Destroy (vestGameObject);
				break;
			case global::UpperBody.LongSleeve:
				if (armorTransform != null) {
					armorGameObject.SetActive(false);
				}
				Destroy (jacketGameObject);
				Destroy (pulloverGameObject);
				Destroy (shortSleeveGameObject);
				Destroy (vestGameObject);
				break;
			case global::UpperBody.Pullover:
				if (armorTransform != null) {
					armorGameObject.SetActive(false);
				}
				Destroy (jacketGameObject);
				Destroy (longSleeveGameObject);
				Destroy (shortSleeveGameObject);
				Destroy (vestGameObject);
				break;
			case global::UpperBody.ShortSleeve:
				if (armorTransform != null) {
					armorGameObject.SetActive(false);
				}
				Destroy (jacketGameObject);
				Destroy (longSleeveGameObject);
				Destroy (pulloverGameObject);
				Destroy (vestGameObject);
				break;
			case global::UpperBody.Vest:
				if (armorTransform != null) {
					armorGameObject.SetActive(false);
				}
				Destroy (jacketGameObject);
				Destroy (longSleeveGameObject);
				Destroy (pulloverGameObject);
				Destroy (shortSleeveGameObject);
				break;
		};
		
		// Hair (because the skin textures have all to be doubled to cut the textures UVs from head to neck 
		// seam in photoshop my solution was to seperate the skin materials each in a different mesh, 
		// so that eighter the male or female material and their colours can be seperately changed. (also the female head has another topology due to no hairline))
		GameObject hairGameObject = MiscUtils.SearchHierarchyForBone(transform, "Hair").gameObject;

		GameObject eyebrowsGameObject = null;
		bool eyebrowsUsed = false;
		// Eyebrows are optional on the model. When the node is missing, the eyebrow material steps
		// are skipped.
		Transform eyebrowsTransform = MiscUtils.SearchHierarchyForBone(transform, "Eyebrows");
		if (eyebrowsTransform != null){
			eyebrowsGameObject = eyebrowsTransform.gameObject;
			eyebrowsUsed = true;
		}

		// Hair, mustache and eyebrows always get the same material, so they match.
		switch (Hair) {
			case global::Hair.Black:
				hairGameObject.renderer.material = AIMaterials.instance.hairBlack;	
				mustacheGameObject.renderer.material = AIMaterials.instance.hairBlack;
				if (eyebrowsUsed){
					eyebrowsGameObject.renderer.material = AIMaterials.instance.hairBlack;
				}
				break;
			case global::Hair.Blond:
				hairGameObject.renderer.material = AIMaterials.instance.hairBlond;
				mustacheGameObject.renderer.material = AIMaterials.instance.hairBlond;
				if (eyebrowsUsed){
					eyebrowsGameObject.renderer.material = AIMaterials.instance.hairBlond;
				}
				break;
			case global::Hair.Red:
				hairGameObject.renderer.material = AIMaterials.instance.hairRed;
				mustacheGameObject.renderer.material = AIMaterials.instance.hairRed;
				if (eyebrowsUsed){
					eyebrowsGameObject.renderer.material = AIMaterials.instance.hairRed;
				}
				break;
			case global::Hair.CurlyBlack:
				hairGameObject.renderer.material = AIMaterials.instance.hairCurlyBlack;
				mustacheGameObject.renderer.material = AIMaterials.instance.hairCurlyBlack;
				if (eyebrowsUsed){
					eyebrowsGameObject.renderer.material = AIMaterials.instance.hairCurlyBlack;
				}
				break;
			case global::Hair.CurlyGrey:
				hairGameObject.renderer.material = AIMaterials.instance.hairCurlyGrey;
				mustacheGameObject.renderer.material = AIMaterials.instance.hairCurlyGrey;
				if (eyebrowsUsed){
					eyebrowsGameObject.renderer.material = AIMaterials.instance.hairCurlyGrey;
				}
				break;
		};

		// skin textures (an entirely new surface and material is needed for each)
		GameObject skinMan = MiscUtils.SearchHierarchyForBone(transform, "Skin").gameObject;
		GameObject skinWoman = MiscUtils.SearchHierarchyForBone(transform, "Skin02").gameObject;
		// The eyes are given the main texture of the chosen skin material, so they must share the
		// skin's texture layout.
		GameObject eyes = MiscUtils.SearchHierarchyForBone(transform, "Eyes").gameObject;

		// Skin01 to Skin03 go on the "Skin" mesh, and the dark skins go on "Skin02". The unused
		// mesh is destroyed.
		switch (Skin) {
			case global::Skin.Skin01:
				skinMan.renderer.material = AIMaterials.instance.skin01;
				// Reading renderer.material gives this renderer its own material instance, so
				// changing its texture does not affect other guards.
				eyes.renderer.material.mainTexture = AIMaterials.instance.skin01.mainTexture;
				Destroy (skinWoman);
				break;
			case global::Skin.Skin02:
				skinMan.renderer.material = AIMaterials.instance.skin02;
				eyes.renderer.material.mainTexture = AIMaterials.instance.skin02.mainTexture;
				Destroy (skinWoman);
				break;
			case global::Skin.Skin03:
				skinMan.renderer.material = AIMaterials.instance.skin03;
				eyes.renderer.material.mainTexture = AIMaterials.instance.skin03.mainTexture;
				Destroy (skinWoman);
				break;
			case global::Skin.SkinDark01:
				skinWoman.renderer.material = AIMaterials.instance.skinDark01;
				eyes.renderer.material.mainTexture = AIMaterials.instance.skinDark01.mainTexture;
				Destroy (skinMan);
				break;
			case global::Skin.SkinDark02:
				skinWoman.renderer.material = AIMaterials.instance.skinDark02;
				eyes.renderer.material.mainTexture = AIMaterials.instance.skinDark02.mainTexture;
				Destroy (skinMan);
				break;
			case global::Skin.SkinDark03:
				skinWoman.renderer.material = AIMaterials.instance.skinDark03;
				eyes.renderer.material.mainTexture = AIMaterials.instance.skinDark03.mainTexture;
				Destroy (skinMan);
				break;
		}
	}
}
