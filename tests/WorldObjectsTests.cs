/*
 * Integration tests that build a small level for each case and check the agent's gadgets and
 * pickups, the interactable world objects and the compass. Each test follows the same order: it
 * calls Field to build the level, adds guards, friends or objects to it, and runs a few frames so
 * that their start-up code has run. It then drives the game only through PlayerLoop key presses,
 * frame runs and the messages that animations or hits would send. It checks the resulting state
 * and ends with NoExceptions. The helpers here create objects inactive or finish them in a fixed
 * order, and activate them only once their references are set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>D: the other gadgets, world objects, pickups and the compass (the level is WorldTests.Field).</summary>
public partial class WorldTests
{
	/// <summary>A solid block of the level (no ObjectProperties: it stops blasts and sight).</summary>
	static GameObject Wall(Vector3 center, Vector3 size)
	{
		// Only the collider is added, so the wall blocks whatever casts against colliders. It has
		// no renderer and no Rigidbody, so it never moves.
		var wall = new GameObject("Wall", typeof(BoxCollider));
		wall.transform.position = center;
		wall.GetComponent<BoxCollider>().size = size;
		return wall;
	}

	/// <summary>Throws the selected gadget with a tap of the gadget key; it lands where given (no physics here).</summary>
	GameObject Throw(Vector3 landing, int frames)
	{
		// The G tap is expected to spawn the selected gadget's prefab. The instance is then found
		// by name, because the spawn call hands nothing back to the test.
		PlayerLoop.PressKey(KeyCode.G);
		PlayerLoop.Run(3);
		string prefab = GadgetController.instance.CurrentGadget.GetCurrentPrefabString();
		// Unity names a spawned copy after its prefab plus "(Clone)", so the text after the last
		// '/' of the resource path is used; for "a/b/Name" this gives "Name(Clone)". When the path
		// has no '/', LastIndexOf returns -1, the start index is 0 and the whole string is used.
		// If no such object exists, Find returns null and the next line throws.
		GameObject thrown = GameObject.Find(prefab.Substring(prefab.LastIndexOf('/') + 1) + "(Clone)");
		// The animation event that releases the grenade is sent by hand. The landing spot is set
		// only after the release, so the throw's own placement cannot overwrite it.
		katya.SendMessage("ThrowGrenadeEvent");
		// The gadget is teleported to its landing point rather than flown there, so the frames
		// that follow only run the gadget's fuse and effect.
		thrown.transform.position = landing;
		PlayerLoop.Run(frames);
		return thrown;
	}

	[Fact]
	public void J27_FragGrenade_KillsGuardsInItsRadius_NotThoseBehindAWallOrFarAway()
	{
		// The wall is half a unit thick and spans x -2.75 to -2.25 and z -10 to 10. It stands
		// between the landing point (0, 0.1, 1.5) and the shielded guard at x = -4.
		Field(() => Wall(new Vector3(-2.5f, 1.5f, 0f), new Vector3(0.5f, 5f, 20f)), GadgetType.GrenadeFragmentation);
		GameObject near = Guard(new Vector3(0f, 0f, 4f));
		GameObject shielded = Guard(new Vector3(-4f, 0f, 1f));
		// The near guard is 2.5 units from the blast. The far guard is about 9 units away, which
		// the test expects to be outside the radius.
		GameObject far = Guard(new Vector3(9f, 0f, 1f));
		PlayerLoop.Run(3);

		Throw(new Vector3(0f, 0.1f, 1.5f), 70);
		Assert.False(near.GetComponent<AIHealth>().IsConscious());
		// A health of exactly 100 shows that neither guard took any damage at all, not only that
		// they stayed conscious.
		Assert.Equal(100f, shielded.GetComponent<AIHealth>().health);
		Assert.Equal(100f, far.GetComponent<AIHealth>().health);
		NoExceptions();
	}

	[Fact]
	public void J27_KnockoutGas_PutsTheGuardsInTheCloudToSleep_SparesFriendsAndThoseBelow()
	{
		// The storey below, a guard's floor under hers.
		Field(() => Wall(new Vector3(-1f, -3.5f, 2f), new Vector3(2f, 1f, 2f)), GadgetType.GrenadeKnockoutGas);
		// The gas lands at (0, 0.1, 2), about 2.2 units from this guard. The guard below stands on
		// the block whose top face is at y = -3, one storey down from the cloud.
		GameObject inCloud = Guard(new Vector3(2f, 0f, 3f));
		GameObject below = Guard(new Vector3(-1f, -3f, 2f));
		GameObject friend = Friend(new Vector3(-2f, 0f, 2f));
		GameObject outside = Guard(new Vector3(0f, 0f, 9f));
		PlayerLoop.Run(3);

		// Seventy frames after landing give the gas time to spread and reach the guards before the
		// checks run.
		Throw(new Vector3(0f, 0.1f, 2f), 70);
		Assert.True(inCloud.GetComponent<AIHealth>().isStunned);
		Assert.False(below.GetComponent<AIHealth>().isStunned);
		Assert.False(friend.GetComponent<AIHealth>().isStunned);
		Assert.False(outside.GetComponent<AIHealth>().isStunned);
		// The gas holds him down past his stun (until his fall ends in a knockout, an animation event).
		PlayerLoop.Run(10);
		// Ten more frames prove the stun is held by the gas and was not a one-frame effect.
		Assert.True(inCloud.GetComponent<AIHealth>().isStunned);
		NoExceptions();
	}

	[Fact]
	public void J27_Banshee_StunsTheGuardsAroundKatyaForFiveSeconds_ThreeChargesThenAMessage()
	{
		Field(GadgetType.GadgetBanshee);
		GameObject near = Guard(new Vector3(6f, 0f, -5f));
		GameObject far = Guard(new Vector3(0f, 0f, 12f));
		PlayerLoop.Run(3);
		// Before any use, the count must equal the inventory's starting Banshee charge count.
		Assert.Equal(Inventory.BansheeCharges, Inventory.instance.GetAmountGadget(GadgetType.GadgetBanshee));

		PlayerLoop.PressKey(KeyCode.G);
		PlayerLoop.Run(2);
		// The Banshee acts on a press of the gadget key with no throw, and only guards within its
		// reach of the agent are affected. The guard at 12 units stays awake.
		Assert.True(near.GetComponent<AIHealth>().isStunned);
		Assert.False(far.GetComponent<AIHealth>().isStunned);
		// One use takes one charge, so a start of 3 drops to 2. This is what pins the starting
		// count at three.
		Assert.Equal(2, Inventory.instance.GetAmountGadget(GadgetType.GadgetBanshee));
		PlayerLoop.Run(310);
		// After 310 more frames the stun has worn off by itself.
		Assert.False(near.GetComponent<AIHealth>().isStunned);

		// Presses two and three use the last charges (2→1→0). The final press finds none and
		// raises the HUD message checked below.
		for (int i = 0; i < 3; i++)
		{
			PlayerLoop.PressKey(KeyCode.G);
			PlayerLoop.Run(2);
		}
		Assert.Equal(0, Inventory.instance.GetAmountGadget(GadgetType.GadgetBanshee));
		Assert.Equal("The Banshee has no charges left.", HudMessage());
		NoExceptions();
	}

	[Fact]
	public void J27_ThrownPager_ShowsOnTheMapOnceLanded_SettingItOffSendsAGuardToCheck()
	{
		Field(GadgetType.GadgetPager);
		GameObject guard = Guard(new Vector3(10f, 0f, 12f));
		PlayerLoop.Run(3);
		GameObject pager = Throw(new Vector3(0.4f, 1.2f, 8f), 60);
		PagerIObject io = pager.GetComponentInChildren<PagerIObject>();
		// Throwing the pager removes it from the inventory at once, before it lands.
		Assert.Equal(0, Inventory.instance.GetAmountGadget(GadgetType.GadgetPager));
		Assert.False(io.tacticalMapMarker.activeSelf);
		// The map marker stays hidden until the pager has settled. After 190 more frames it is
		// shown and its Rigidbody has been frozen as kinematic.
		PlayerLoop.Run(190);
		Assert.True(io.tacticalMapMarker.activeSelf);
		Assert.True(io.GetComponent<Rigidbody>().isKinematic);

		// What a confirmed tag of the pager runs.
		io.TriggerActionFromMC();
		PlayerLoop.Run(2);
		Assert.True(io.hasBeenTriggered);
		Assert.NotNull(guard.GetComponent<AIKnowledge>().suspiciousInvestigation);

		// She walks up to it and takes it back.
		WalkUp(io.transform.position);
		Assert.True(PromptManager.instance.IsCurrentPromptSender(io.gameObject));
		Assert.Equal("Pick up pager", Prompt());
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.Equal(1, Inventory.instance.GetAmountGadget(GadgetType.GadgetPager));
		// Unity's overloaded == reports a destroyed object as null, so this checks that picking
		// the pager up destroyed the thrown instance.
		Assert.True(pager == null);
		NoExceptions();
	}

	internal static void HoldInteract()
	{
		// Holding E for 40 frames, then releasing it, is what tells a long press apart from a tap.
		// The two frames after release let the object react to the release.
		PlayerLoop.HoldKey(KeyCode.E, true);
		PlayerLoop.Run(40);
		PlayerLoop.HoldKey(KeyCode.E, false);
		PlayerLoop.Run(2);
	}

	[Fact]
	public void J28_PC_TapOpensTheLogin_HoldPlacesAModemOnlyWithOne_HoldAgainTakesItBack()
	{
		PCInteractableObject pc = null;
		Field(() =>
		{
			// The PC gets its tag before activation, so any tag-based lookup in its start-up code
			// finds it.
			pc = Zoned<PCInteractableObject>(new Vector3(0f, 1f, 1.5f), 4f);
			pc.tag = "PCReception";
			pc.gameObject.SetActive(true);
		});
		// The level's network map (the hacker's side, generated from its network file) is not built
		// here, so the login HUD misses the PC's node on it; the log is not checked.
		PlayerLoop.Run(3);

		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(PCLoginHUD.instance.IsEnabled);
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(3);
		Assert.False(PCLoginHUD.instance.IsEnabled);
		// Holding E with no modem in the inventory leaves the PC in its Normal state.
		HoldInteract();
		Assert.Equal(PCInteractableObject.PCStates.Normal, pc.pcState);

		// The mission hands her a modem (as the tutorial's script does); it is no throwable: the
		// gadget key leaves it be.
		Inventory.instance.AddOrSwapGadget(GadgetType.GadgetRemoteModem);
		HotbarManager.instance.UpdateHotbar(true);
		PlayerLoop.Run(2);
		Assert.Equal(GadgetType.GadgetRemoteModem, GadgetController.instance.CurrentGadget.gadgetType);
		// The modem is no throwable, so the G press is expected to leave the count at 1.
		PlayerLoop.PressKey(KeyCode.G);
		PlayerLoop.Run(3);
		Assert.Equal(1, Inventory.instance.GetAmountGadget(GadgetType.GadgetRemoteModem));

		// With a modem in hand, a hold places it: the state becomes ModemPlaced, the inventory
		// drops to 0, and the login HUD stays closed.
		HoldInteract();
		Assert.Equal(PCInteractableObject.PCStates.ModemPlaced, pc.pcState);
		Assert.Equal(0, Inventory.instance.GetAmountGadget(GadgetType.GadgetRemoteModem));
		Assert.False(PCLoginHUD.instance.IsEnabled);
		// A second hold takes the modem back, so the count returns to 1 and the prompt no longer
		// offers to take it.
		HoldInteract();
		Assert.Equal(PCInteractableObject.PCStates.Normal, pc.pcState);
		Assert.Equal(1, Inventory.instance.GetAmountGadget(GadgetType.GadgetRemoteModem));
		Assert.DoesNotContain("Take remote modem", Prompt());

		// A PC open to a rootkit takes one without a modem.
		pc.AllowRootkit = true;
		// The modem count stays 1, so placing the rootkit does not use the modem.
		HoldInteract();
		Assert.Equal(PCInteractableObject.PCStates.RootkitPlaced, pc.pcState);
		Assert.Equal(1, Inventory.instance.GetAmountGadget(GadgetType.GadgetRemoteModem));
	}

	/// <summary>A ceiling lamp of the level, in the light group of the given tag.</summary>
	static LightIObjectManager Lamp(string tag, Vector3 position)
	{
		// The lamp's references and tag are set while the object is inactive and it is switched on
		// last, so its start-up code sees a lamp that begins On.
		GameObject go = Tagged("Lamp", "InteractableObject", typeof(PhotonView), typeof(LightIObjectManager));
		go.transform.position = position;
		LightIObjectManager lamp = go.GetComponent<LightIObjectManager>();
		lamp.tag = tag;
		lamp.lightInitialState = LightIObjectManager.LighManagerStates.On;
		// Only the On object carries a Light. The tests check that Light's enabled flag to see the
		// lamp's state.
		lamp.Onlight = new GameObject("On", typeof(Light));
		lamp.Offlight = new GameObject("Off");
		lamp.brokenLight = new GameObject("Broken");
		go.SetActive(true);
		return lamp;
	}

	[Fact]
	public void J28_LightSwitch_TogglesTheLightsOfItsGroup_AShotOutLampStaysBroken()
	{
		LightIObjectManager first = null, shot = null, other = null;
		LightSwitchIObjectManager lightSwitch = null;
		Field(() =>
		{
			first = Lamp("HallLights", new Vector3(0f, 3f, 5f));
			shot = Lamp("HallLights", new Vector3(0f, 3f, 10f));
			other = Lamp("OfficeLights", new Vector3(5f, 3f, 5f));
			lightSwitch = Zoned<LightSwitchIObjectManager>(new Vector3(1f, 1f, 1f), 4f);
			lightSwitch.eventTag = "HallLights";
			lightSwitch.OnSwitch = new GameObject("OnSwitch", typeof(MeshRenderer));
			lightSwitch.OffSwitch = new GameObject("OffSwitch", typeof(MeshRenderer));
			lightSwitch.gameObject.SetActive(true);
		});
		PlayerLoop.Run(3);
		// One lamp of the group is shot before the switch is used. It must stay Broken when the
		// group toggles.
		shot.HasBeenShot();
		Assert.Equal("Switch light", Prompt());
		// The switch's prompt must resolve through localization without logging a missing-key
		// error.
		Assert.DoesNotContain("not found in the prompt localization xml", errors.ToString());

		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.Equal(LightIObjectManager.LighManagerStates.Off, first.CurrentState);
		Assert.False(first.Onlight.GetComponent<Light>().enabled);
		// The first press turns its own group Off but leaves the shot lamp Broken and the
		// OfficeLights lamp On, since the switch's eventTag names only HallLights.
		Assert.Equal(LightIObjectManager.LighManagerStates.Broken, shot.CurrentState);
		Assert.Equal(LightIObjectManager.LighManagerStates.On, other.CurrentState);
		Assert.True(lightSwitch.OffSwitch.GetComponent<MeshRenderer>().enabled);

		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.Equal(LightIObjectManager.LighManagerStates.On, first.CurrentState);
		Assert.True(first.Onlight.GetComponent<Light>().enabled);
		NoExceptions();
	}

	[Fact]
	public void J28_SecretLamp_TurnsOnceAndSlidesTheWardrobeOfItsEventAside()
	{
		MovableWardrobe wardrobe = null;
		SecretLampSwitchIObject lamp = null;
		Field(() =>
		{
			wardrobe = Zoned<MovableWardrobe>(new Vector3(3f, 0f, 3f), 4f);
			wardrobe.tag = "SecretPassage";
			// movedPosition is an offset: the wardrobe starts at (3, 0, 3) and is expected at
			// (4.5, 0, 3) after it slides.
			wardrobe.movedPosition = new Vector3(1.5f, 0f, 0f);
			wardrobe.gameObject.SetActive(true);
			lamp = Zoned<SecretLampSwitchIObject>(new Vector3(0f, 1f, 1f), 4f);
			lamp.eventTag = "SecretPassage";
			lamp.lamp = new GameObject("LampModel");
			lamp.lamp.transform.parent = lamp.transform;
			lamp.turnedPosition = new Vector3(0f, 90f, 0f);
			// The lamp model is a child, so its turn to 90° about y is read from the child's
			// eulerAngles.
			lamp.gameObject.SetActive(true);
		});
		PlayerLoop.Run(3);

		PlayerLoop.PressKey(KeyCode.E);
		// Two hundred frames cover the lamp's turn and the wardrobe's slide. Afterwards both
		// report themselves deactivated.
		PlayerLoop.Run(200);
		Assert.True(lamp.HasBeenTurned);
		Assert.True(lamp.IsDeactivated);
		Assert.Equal(90f, lamp.lamp.transform.eulerAngles.y, 1);
		Assert.True(wardrobe.IsDeactivated);
		Assert.Equal(new Vector3(4.5f, 0f, 3f), wardrobe.transform.position);

		// A second press after deactivation must not turn the lamp further; it stays at 90°.
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(80);
		Assert.Equal(90f, lamp.lamp.transform.eulerAngles.y, 1);
		NoExceptions();
	}

	[Fact]
	public void J28_ReadANote_ShowsItWithTheKeypadCodeItNames_EscapeClosesIt()
	{
		Field(() =>
		{
			// The keypad's tag Vault is the name the note's text refers to in brackets.
			SecurityKeyPad keypad = Zoned<SecurityKeyPad>(new Vector3(8f, 1f, 8f), 3f);
			keypad.tag = "Vault";
			keypad.keypadCode = "4711";
			keypad.gameObject.SetActive(true);
			ReadableIObjectManager note = Zoned<ReadableIObjectManager>(new Vector3(0f, 1f, 1f), 4f);
			note.readableObjectType = ReadableIObjectManager.ReadableObjectType.Notepad;
			// The first line of the text becomes the title. Each later line goes into the body
			// with a trailing newline, and a bracketed tag is replaced by the code of the keypad
			// with that tag.
			note.textFile = new TextAsset("Memo\nThe vault code is [Vault].\nBurn it.");
			note.gameObject.SetActive(true);
		});
		PlayerLoop.Run(3);

		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		ReadableIObjectHUDText paper = ReadableIObjectPopUp.instance.NotepadGO.GetComponent<ReadableIObjectHUDText>();
		Assert.True(ReadableIObjectPopUp.instance.IsVisible);
		Assert.True(paper.gameObject.activeSelf);
		Assert.Equal("Memo", paper.label_Title.text);
		// The body ends in "\n" because every body line, the last included, is followed by a
		// newline.
		Assert.Equal("The vault code is 4711.\nBurn it.\n", paper.label_bodyText.text);

		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(3);
		Assert.False(ReadableIObjectPopUp.instance.IsVisible);
		Assert.False(paper.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void J28_SteamPipe_TagRefusedUntilHacked_ThenItBurstsAfterThreeSecondsAndKillsTheGuardInItsJet()
	{
		SteamPipeIObject pipe = null;
		GameObject valve = null;
		Field(() =>
		{
			GameObject go = Tagged("SteamPipe", "InteractableObject", typeof(PhotonView), typeof(BoxCollider), typeof(SteamPipeIObject));
			go.transform.position = new Vector3(0.4f, 1.4f, 6f);
			// Turning the pipe 90° about y points its local forward along +x, towards the guard at
			// x = 4 and away from the one at x = -1.2.
			go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			valve = new GameObject("Valve", typeof(Rigidbody));
			valve.transform.SetParent(go.transform, false);
			// The valve starts kinematic. The test later expects the burst to release it to
			// physics.
			valve.GetComponent<Rigidbody>().isKinematic = true;
			pipe = go.GetComponent<SteamPipeIObject>();
			pipe.particleEffect = valve.AddComponent<ParticleSystem>();
			go.SetActive(true);
		});
		GameObject inJet = Guard(new Vector3(4f, 0f, 6f));
		GameObject behind = Guard(new Vector3(-1.2f, 0f, 6f));
		// Deaf guards: how they react to the bang is the AI's part, not the pipe's.
		inJet.GetComponent<AISensors>().isDeaf = behind.GetComponent<AISensors>().isDeaf = true;
		PlayerLoop.Run(3);

		// F is the tag key. An unhacked pipe refuses the tag with a HUD message and keeps its
		// Default state.
		PlayerLoop.PressKey(KeyCode.F);
		PlayerLoop.Run(2);
		Assert.Equal("The steam pipe must be hacked first.", HudMessage());
		Assert.Equal(SteamPipeIObject.SteamPipeState.Default, pipe.state);
		// Calling the fire method directly before a hack is also ignored.
		pipe.FireSteamPipe();
		Assert.Equal(SteamPipeIObject.SteamPipeState.Default, pipe.state);

		// The hacker hacks it; alone, the agent's tag sets it off once Alnevan's radio bark ends.
		pipe.HackSteamPipe();
		PlayerLoop.Run(1);
		PlayerLoop.PressKey(KeyCode.F);
		// After the hack, the tag first plays a radio line, and the state is Hacked while it
		// plays. Firing begins only a few frames later.
		PlayerLoop.Run(3);
		Assert.Equal("On it.", ConversationHUDManager.instance.overheadElements.subtitleLabel.text);
		Assert.Equal("Alnevan", ConversationHUDManager.instance.overheadElements.speakerNameLabel.text);
		Assert.Equal(SteamPipeIObject.SteamPipeState.Hacked, pipe.state);
		PlayerLoop.Run(3);
		Assert.True(pipe.IsFiring);
		// The guard in the jet is still conscious 176 frames after the tag and unconscious 20
		// frames later, which brackets the burst delay.
		PlayerLoop.Run(170);
		Assert.True(inJet.GetComponent<AIHealth>().IsConscious());
		PlayerLoop.Run(20);
		Assert.False(inJet.GetComponent<AIHealth>().IsConscious());
		Assert.True(behind.GetComponent<AIHealth>().IsConscious());
		Assert.False(valve.GetComponent<Rigidbody>().isKinematic);

		// Once burst, the pipe answers further tags with a message instead of firing again.
		PlayerLoop.PressKey(KeyCode.F);
		PlayerLoop.Run(2);
		Assert.Equal("The steam pipe has already burst.", HudMessage());
		NoExceptions();
	}

	[Fact]
	public void J28_OverloadedTransformer_ShocksTheFirstConsciousGuardToComeNear_OnlyOnce()
	{
		TransformerIObject transformer = null;
		GameObject broken = null;
		Field(() =>
		{
			GameObject go = Tagged("Transformer", "InteractableObject", typeof(PhotonView), typeof(Assets.Scripts.Lightning.LightningController), typeof(TransformerIObject));
			go.transform.position = new Vector3(5f, 1f, 5f);
			transformer = go.GetComponent<TransformerIObject>();
			// SetField assigns fields by name, which the test needs to supply the transformer's
			// particle effect and its two models.
			SetField(transformer, "firedParticleEffect", new GameObject("Sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
			SetField(transformer, "normalTransformer", new GameObject("Normal"));
			broken = new GameObject("Broken");
			SetField(transformer, "brokenTransformer", broken);
			go.SetActive(true);
		});
		GameObject lying = Guard(new Vector3(5f, 0f, 6f));
		// An unconscious guard already lying one unit from the transformer must not set it off.
		lying.GetComponent<AIHealth>().SetConsciousness(false);
		GameObject first = Guard(new Vector3(20f, 0f, 20f));
		GameObject second = Guard(new Vector3(20f, 0f, 25f));
		PlayerLoop.Run(3);

		// Tagging it is refused until the hacker has hacked it; the confirmed tag overloads it.
		transformer.OverloadTransformer();
		Assert.Equal(TransformerIObject.TransformState.Default, transformer.State);
		transformer.HackTransformer();
		transformer.OverloadTransformer();
		PlayerLoop.Run(10);
		Assert.Equal(TransformerIObject.TransformState.Overloaded, transformer.State);

		// The first guard is moved one unit from the transformer. He is shocked, the state becomes
		// Fired and the broken model is shown.
		first.transform.position = new Vector3(6f, 0f, 5f);
		PlayerLoop.Run(3);
		Assert.Equal(TransformerIObject.TransformState.Fired, transformer.State);
		Assert.False(first.GetComponent<AIHealth>().IsConscious());
		// The second guard comes just as close after the shock and stays conscious, because a
		// fired transformer does not shock again.
		second.transform.position = new Vector3(4f, 0f, 5f);
		PlayerLoop.Run(3);
		Assert.True(second.GetComponent<AIHealth>().IsConscious());
		Assert.True(broken.activeSelf);
		NoExceptions();
	}

	static BreakableGlassIObject Pane(Vector3 position, bool destroyable)
	{
		GameObject go = Tagged("Glass", "InteractableObject", typeof(PhotonView), typeof(MeshRenderer), typeof(BoxCollider), typeof(BreakableGlassIObject));
		go.transform.position = position;
		BreakableGlassIObject glass = go.GetComponent<BreakableGlassIObject>();
		// Shader.Find returns null when no shader of that name is loaded. The test compares only
		// the material's identity, not how it renders.
		glass.brokenGlassMaterial = new Material(Shader.Find("Cracked"));
		glass.isDestroyable = destroyable;
		go.SetActive(true);
		return glass;
	}

	[Fact]
	public void J28_ShotGlass_CracksThenShatters_ArmouredGlassOnlyCracks()
	{
		BreakableGlassIObject window = null, armoured = null;
		Field(() =>
		{
			window = Pane(new Vector3(0f, 1f, 5f), true);
			armoured = Pane(new Vector3(3f, 1f, 5f), false);
		});
		PlayerLoop.Run(3);

		// What a bullet's hit sends (Weapon.Fire).
		window.SendMessage("HasBeenShot");
		// The first hit cracks the pane. It swaps in the broken material but keeps the collider,
		// so the pane still blocks.
		Assert.Equal(BreakableGlassIObject.BreakableGlassIObjectState.Broken, window.currentGlassState);
		Assert.Same(window.brokenGlassMaterial, window.GetComponent<MeshRenderer>().material);
		Assert.True(window.GetComponent<BoxCollider>().enabled);
		// The second hit destroys a destroyable pane: its state becomes Destroyed and both the
		// collider and the renderer are turned off.
		window.SendMessage("HasBeenShot");
		Assert.Equal(BreakableGlassIObject.BreakableGlassIObjectState.Destroyed, window.currentGlassState);
		Assert.True(window.hasBeenDestroyed);
		Assert.False(window.GetComponent<BoxCollider>().enabled);
		Assert.False(window.GetComponent<MeshRenderer>().enabled);

		// A non-destroyable pane reaches Broken on the first hit and stays there on later hits,
		// keeping its collider.
		armoured.SendMessage("HasBeenShot");
		armoured.SendMessage("HasBeenShot");
		Assert.Equal(BreakableGlassIObject.BreakableGlassIObjectState.Broken, armoured.currentGlassState);
		Assert.True(armoured.GetComponent<BoxCollider>().enabled);
		NoExceptions();
	}

	/// <summary>An alarm on the wall, set off by whatever names its tag as event.</summary>
	static AlarmInteractable Alarm(string tag)
	{
		GameObject go = Tagged("Alarm", "InteractableObject", typeof(PhotonView), typeof(AlarmInteractable));
		go.transform.position = new Vector3(-6f, 2f, 6f);
		AlarmInteractable alarm = go.GetComponent<AlarmInteractable>();
		alarm.tag = tag;
		// The alarm gets its own Light, which its flashing state is expected to drive.
		alarm.alarmligth = go.AddComponent<Light>();
		go.SetActive(true);
		return alarm;
	}

	/// <summary>
	/// The loadout picked at the HQ's mission selection without a gun: the carrier it leaves for the
	/// mission (MissionSelectionLoadoutHandler.CreateInfoCarrier).
	/// </summary>
	static void UnarmedLoadout()
	{
		// The carrier is spawned from its prefab before Field, so the level is set up with this
		// loadout instead of a default one.
		var carrier = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/MissionInfoCarrier"));
		// The three empty lists give the agent no items at all, which is why the holster starts
		// null.
		carrier.GetComponent<MissionInfoCarrier>().SetGear(new List<ItemEntry>(), new List<ItemEntry>(), new List<ItemEntry>(), AgentEnum.KatyaCovertOpsWarm, Objective.MissionType.ALL);
	}

	/// <summary>A gun lying in the level, as its spawner places it at the level's start.</summary>
	static void GunLying(Vector3 position)
	{
		GameObject go = Tagged("GunSpawner", "AgentOwnedSpawner", typeof(GunSpawner));
		go.transform.position = position;
		// The spawner places a gun of this type at the level's start.
		go.GetComponent<GunSpawner>().weaponType = WeaponType.RugerMKII;
		go.SetActive(true);
	}

	/// <summary>
	/// Katya picks up the gun lying there: she steps up to it, presses the interaction key, and her
	/// pick-up animation reaches its event.
	/// </summary>
	void PickUpGun(Vector3 position)
	{
		// She is put half a unit in front of the gun on z, close enough for its pickup prompt.
		katya.transform.position = position - new Vector3(0f, 0f, 0.5f);
		PlayerLoop.Run(3);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		// The pick-up animation's event is sent by hand to finish taking the gun.
		katya.SendMessage("Pickup");
		PlayerLoop.Run(3);
	}

	[Fact]
	public void J28_MetalDetector_SetsOffItsAlarmOnlyWhenKatyaCarriesAGun()
	{
		UnarmedLoadout();
		AlarmInteractable alarm = null;
		Field(() =>
		{
			alarm = Alarm("CheckpointAlarm");
			GameObject gate = Tagged("MetalDetector", "InteractableObject", typeof(PhotonView), typeof(BoxCollider), typeof(MetalDetectorTriggerIObject));
			gate.transform.position = new Vector3(0f, 1f, 5f);
			gate.GetComponent<BoxCollider>().isTrigger = true;
			// The trigger spans z 4.5 to 5.5, so moving her between z = 5 and z = 8 takes her into
			// and out of the gate.
			gate.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
			gate.GetComponent<MetalDetectorTriggerIObject>().eventTag = "CheckpointAlarm";
			gate.SetActive(true);
			GunLying(new Vector3(-5f, 0f, 8f));
		});
		PlayerLoop.Run(3);
		Assert.Null(Inventory.instance.holster);

		// Passing through unarmed leaves the alarm Off.
		katya.transform.position = new Vector3(0f, 0f, 5f);
		PlayerLoop.Run(3);
		katya.transform.position = new Vector3(0f, 0f, 8f);
		PlayerLoop.Run(3);
		Assert.Equal(AlarmInteractable.AlarmStates.Off, alarm.alarmstate);

		// Once she carries the gun, the same pass through the gate sets the alarm Flashing.
		PickUpGun(new Vector3(-5f, 0f, 8f));
		Assert.NotNull(AgentWeaponController.instance.currentWeapon);
		katya.transform.position = new Vector3(0f, 0f, 8f);
		PlayerLoop.Run(3);
		katya.transform.position = new Vector3(0f, 0f, 5f);
		PlayerLoop.Run(3);
		Assert.Equal(AlarmInteractable.AlarmStates.Flashing, alarm.alarmstate);
		NoExceptions();
	}

	[Fact]
	public void J28_Laser_CrossingTheBeamSetsOffTheAlarm_NotWhileTheHackerHasItOff()
	{
		AlarmInteractable alarm = null;
		LaserIObject laser = null;
		GameObject emitter = null;
		Field(() =>
		{
			alarm = Alarm("VaultAlarm");
			GameObject go = Tagged("Laser", "InteractableObject", typeof(PhotonView), typeof(LaserIObject));
			go.transform.position = new Vector3(-3f, 0f, 5f);
			laser = go.GetComponent<LaserIObject>();
			laser.eventTag = "VaultAlarm";
			// The hacker's switch-off lasts only briefly; the test expects the laser back on
			// within 120 frames.
			laser.hackedDuration = 2;
			emitter = new GameObject("Emitter", typeof(LineRenderer));
			emitter.transform.SetParent(go.transform, false);
			emitter.transform.localPosition = new Vector3(0f, 1f, 0f);
			emitter.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			var zone = new GameObject("Zone", typeof(BoxCollider), typeof(LaserTrigger));
			zone.transform.SetParent(go.transform, false);
			// With the parent at (-3, 0, 5) and no rotation, the trigger zone's world centre is
			// (0, 1, 5).
			zone.transform.localPosition = new Vector3(3f, 1f, 0f);
			zone.GetComponent<BoxCollider>().isTrigger = true;
			zone.GetComponent<BoxCollider>().size = new Vector3(6f, 2f, 4f);
			go.SetActive(true);
		});
		PlayerLoop.Run(3);

		// While disconnected, the beam's LineRenderer is hidden and walking through the zone does
		// not reach the alarm.
		laser.DisconnectedByHacker();
		Assert.False(emitter.GetComponent<LineRenderer>().enabled);
		katya.transform.position = new Vector3(0f, 0f, 3.5f);
		PlayerLoop.Run(3);
		katya.transform.position = new Vector3(0f, 0f, 5f);
		PlayerLoop.Run(3);
		katya.transform.position = new Vector3(0f, 0f, 3.5f);
		PlayerLoop.Run(3);
		Assert.Equal(AlarmInteractable.AlarmStates.Off, alarm.alarmstate);

		// After the hacked period ends, the beam shows again. The alarm stays Off until she next
		// enters the zone.
		PlayerLoop.Run(120);
		Assert.False(laser.IsLasersDisabled);
		Assert.True(emitter.GetComponent<LineRenderer>().enabled);
		Assert.Equal(AlarmInteractable.AlarmStates.Off, alarm.alarmstate);
		katya.transform.position = new Vector3(0f, 0f, 5f);
		PlayerLoop.Run(3);
		Assert.Equal(AlarmInteractable.AlarmStates.Flashing, alarm.alarmstate);
		NoExceptions();
	}

	/// <summary>The text of the last message the agent HUD shows for what she did.</summary>
	static string PlayerMessage()
	{
		UILabel[] messages = PlayerMessageManager.instance.messageTable.GetComponentsInChildren<UILabel>();
		// The last label of the message table is taken as the newest message. An empty table would
		// make the index -1 and throw.
		return messages[messages.Length - 1].text;
	}

	[Fact]
	public void J29_IntelSpawnerPlacesItsQuota_PickingADeviceUpCountsItAgainstTheLevel()
	{
		GameObject manager = null;
		Field(() =>
		{
			// The level's intel spawner: three spots, two of them used.
			manager = Tagged("InfoDevices", "InfoDeviceSpawner", typeof(InfoDeviceSpawnerManager));
			// Only two of the three spots get a device, so one spawner is expected to remain.
			manager.GetComponent<InfoDeviceSpawnerManager>().noRandomPlacedDevices = 2;
			for (int i = 0; i < 3; i++)
			{
				GameObject point = Inactive("Spot" + i, typeof(InfoDeviceSpawner));
				point.transform.parent = manager.transform;
				point.transform.position = new Vector3(i * 20f, 0.5f, 20f);
				point.GetComponent<InfoDeviceSpawner>().selectedIntelObject = IntelObject.InfoDeviceCD;
				point.GetComponent<InfoDeviceSpawner>().tag = "Intel" + i;
				point.SetActive(true);
			}
			manager.SetActive(true);
		});
		IntelPickupIObject[] devices = manager.GetComponentsInChildren<IntelPickupIObject>();
		Assert.Equal(2, devices.Length);
		// The two used spawners are expected to be gone, leaving a single InfoDeviceSpawner among
		// the manager's children.
		Assert.Single(manager.GetComponentsInChildren<InfoDeviceSpawner>());
		// Each device carries the tag of its own spot, so the two tags differ.
		Assert.NotEqual(devices[0].tag, devices[1].tag);
		Assert.Equal(2, InfoLevel.instance.CollectibleIntelInScene);
		katya.transform.position = devices[0].transform.position - new Vector3(0f, 0f, 4f);
		WalkUp(devices[0].transform.position);
		Assert.Equal("Pick up intel", Prompt());
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		// Picking intel up only deactivates it. The object still exists, unlike a destroyed
		// pickup.
		Assert.False(devices[0].gameObject.activeSelf);
		Assert.True(devices[0] != null);
		Assert.Equal(1, FootprintManager.instance.IntelObtainedInLevel);
		// The counter shows the level's total of 2 collectible devices as the denominator.
		Assert.Equal("CD found (1/2)", PlayerMessage());
		NoExceptions();
	}

	[Fact]
	public void J29_PickUpADossier_GivesTheHackerThreeSocialEngineers()
	{
		AssetDossierIObject dossier = null;
		Field(() =>
		{
			dossier = Pickup<AssetDossierIObject>(new Vector3(2f, 0.2f, 2f));
			dossier.localAssetType = LocalAssetType.SocialEngineer;
		});
		// The starting count is read first, so the check depends only on the gain of three.
		int before = HackerController.instance.AvailableSocialEngineer;
		WalkUp(dossier.transform.position);
		Assert.Equal("Pick up dossier", Prompt());
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(dossier == null);
		Assert.Equal(before + 3, HackerController.instance.AvailableSocialEngineer);
		Assert.Equal("Social engineers added to the hacker's assets", PlayerMessage());
		Assert.DoesNotContain("not found in the prompt localization xml", errors.ToString());
		NoExceptions();
	}

	[Fact]
	public void J30_ObjectiveMarker_ShowsOnTheCompassAtItsBearing_HiddenWithTheHUD_LeavesWithIt()
	{
		GameObject goal = null;
		Field(() =>
		{
			goal = new GameObject("Goal");
			goal.transform.position = new Vector3(20f, 0f, -3.5f);
		});

		// The marker goes onto the compass as the container's first child, with the sprite for its
		// objective type.
		GameObject marker = MissionObjectiveManager.instance.AddObjectiveMarker(goal, MarkerHandler.ObjectiveType.Secondary, "Reach it", "Goal");
		Transform onCompass = CompassManager.instance.CompassMarkerContainer.transform.GetChild(0);
		Assert.Equal("IconObjectiveSecondary", onCompass.GetComponent<UISprite>().spriteName);
		PlayerLoop.Run(60);
		// After 60 frames the icon's x matches the goal's bearing from the agent, checked to the
		// nearest unit.
		Assert.Equal(90f, onCompass.localPosition.x, 0);

		UIPanel compass = CompassManager.instance.GetComponent<UIPanel>();
		// Disabling the HUD turns off the compass panel, and enabling it turns the panel back on.
		CheatManager.instance.IsHUDDisabled = true;
		PlayerLoop.Run(2);
		Assert.False(compass.enabled);
		CheatManager.instance.IsHUDDisabled = false;
		PlayerLoop.Run(2);
		Assert.True(compass.enabled);

		// Removing the objective marker also removes its compass icon, leaving the container
		// empty.
		MissionObjectiveManager.instance.RemoveObjectiveMarker(marker);
		PlayerLoop.Run(2);
		Assert.Equal(0, CompassManager.instance.CompassMarkerContainer.transform.childCount);
		NoExceptions();
	}

	[Fact]
	public void J29_Ammo_LeftLyingWhenNothingNeedsIt_ElseRefillsHerMagazines()
	{
		UnarmedLoadout();
		AmmoPickableIObject ammo = null;
		Field(() =>
		{
			ammo = Pickup<AmmoPickableIObject>(new Vector3(2f, 0.2f, 2f));
			GunLying(new Vector3(-5f, 0f, 8f));
		});
		WalkUp(ammo.transform.position);
		Assert.True(PromptManager.instance.IsCurrentPromptSender(ammo.gameObject));
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		// Without a weapon, the pickup refuses with a HUD message and the ammo stays in the level.
		Assert.True(ammo != null);
		Assert.Equal("You have no weapon to refill.", HudMessage());

		// With a gun she has picked up, and fired all but three rounds of.
		PickUpGun(new Vector3(-5f, 0f, 8f));
		Magazine magazine = AgentWeaponController.instance.currentWeapon.currentMagazine;
		// The magazine is drained to 3 rounds so that the refill has something to top up.
		magazine.currentBulletCount = 3;
		katya.transform.position = Vector3.zero;
		WalkUp(ammo.transform.position);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		// With a gun, the ammo is consumed, which destroys it, and the magazine returns to its
		// maximum.
		Assert.True(ammo == null);
		Assert.Equal(magazine.maxBulletCount, magazine.currentBulletCount);
		Assert.Equal("Ammo picked up", PlayerMessage());
		NoExceptions();
	}

	/// <summary>A pair of elevator doors (the car's, or a floor's entrance with its arrows).</summary>
	static T Doors<T>(string name, Vector3 position) where T : ElevatorController
	{
		GameObject go = Inactive(name, typeof(PhotonView), typeof(T));
		go.transform.position = position;
		T doors = go.GetComponent<T>();
		// The doors are wired before activation. Entrance arrows are expected to be assigned at
		// this point, since each one gets a MeshRenderer next.
		Program.Wire(doors, go.transform, 0);
		ElevatorEntrance entrance = doors as ElevatorEntrance;
		// For a plain ElevatorController the cast gives null and the loop runs over an empty
		// array.
		foreach (GameObject arrow in entrance != null ? new[] { entrance.arrowUp, entrance.arrowDown, entrance.arrowStop } : new GameObject[0])
		{
			arrow.AddComponent<MeshRenderer>();
		}
		go.SetActive(true);
		return doors;
	}

	// The elevator shaft, away from where Katya starts.
	static readonly Vector3 Shaft = new Vector3(10f, 0f, 0f);

	/// <summary>
	/// Builds one stop of the shaft at height y. Its standing point is 2 units in front of the
	/// shaft, its call panel 3 units to the side, and its entrance doors 1 unit in front, all
	/// activated before the floor itself.
	/// </summary>
	ElevatorFloorManager Floor(float y)
	{
		GameObject go = Inactive("Floor" + y, typeof(ElevatorFloorManager));
		ElevatorFloorManager floor = go.GetComponent<ElevatorFloorManager>();
		go.transform.position = Shaft + new Vector3(0f, y, 0f);
		floor.destination = new GameObject("Stop", typeof(MeshRenderer)).transform;
		floor.destination.SetParent(go.transform, false);
		floor.destination.position = Shaft + new Vector3(0f, y, 2f);
		floor.callPanel = Zoned<ElevatorCallPanel>(Shaft + new Vector3(3f, y, 0f), 4f);
		floor.callPanel.gameObject.SetActive(true);
		floor.elevatorEntrance = Doors<ElevatorEntrance>("Entrance" + y, Shaft + new Vector3(0f, y, 1f));
		floor.elevatorEntrance.transform.parent = go.transform;
		go.SetActive(true);
		return floor;
	}

	[Fact]
	public void J28_Elevator_ItsPanelTakesKatyaToTheFloorChosen_CallsWhileMovingAreDropped()
	{
		ElevatorFloorManager ground = null, top = null;
		ElevatorManager elevator = null;
		ElevatorController car = null;
		ElevatorButtonPanel panel = null;
		ElevatorButton button = null;
		Field(() =>
		{
			ground = Floor(0f);
			top = Floor(5f);
			GameObject go = Inactive("Elevator", typeof(PhotonView), typeof(ElevatorManager));
			elevator = go.GetComponent<ElevatorManager>();
			// The car starts at the ground floor's standing point, which is also the elevator's
			// current destination.
			car = Doors<ElevatorController>("Car", Shaft + new Vector3(0f, 0f, 2f));
			// The car's floor, which she stands on as it goes.
			BoxCollider platform = car.gameObject.AddComponent<BoxCollider>();
			platform.center = new Vector3(0f, -0.05f, 0f);
			platform.size = new Vector3(2f, 0.1f, 2f);
			// This trigger inside the car reports whether the agent stands in it.
			car.playerinside = new GameObject("Inside", typeof(BoxCollider), typeof(IsPlayerInTrigger)).GetComponent<IsPlayerInTrigger>();
			car.playerinside.transform.SetParent(car.transform, false);
			car.playerinside.GetComponent<BoxCollider>().isTrigger = true;
			car.playerinside.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
			elevator.elevator = car.gameObject;
			elevator.listOfEntrances = new List<ElevatorFloorManager> { ground, top };
			elevator.currentDestination = ground.destination;
			panel = Zoned<ElevatorButtonPanel>(Shaft + new Vector3(0.5f, 1f, 2.5f), 4f);
			// The panel's zone parent is moved under the elevator object, so the panel belongs to
			// that elevator.
			panel.transform.parent.parent = go.transform;
			panel.elevatorPanelHUD = new GameObject("HUD");
			panel.elevatorPanelHUD.transform.parent = panel.transform.parent;
			button = panel.elevatorPanelHUD.AddComponent<ElevatorButton>();
			// The button is tied to the top floor's call panel, so pressing it sends the car to y
			// = 5.
			button.elevatorCallPanel = top.callPanel;
			button.elevatormanager = elevator;
			panel.gameObject.SetActive(true);
			go.SetActive(true);
		});
		// She steps into the car.
		katya.transform.position = Shaft + new Vector3(0f, 0f, 2f);
		PlayerLoop.Run(3);

		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(2);
		Assert.True(panel.elevatorPanelHUD.activeSelf);
		// OnClick is sent as a UI click would be. It closes the panel HUD and starts the car
		// moving up.
		button.SendMessage("OnClick");
		PlayerLoop.Run(2);
		Assert.False(panel.elevatorPanelHUD.activeSelf);
		Assert.Equal(ElevatorManager.State.MoveUp, elevator.ElevatorState);
		// A ground-floor call while the car is moving is dropped, so the car ends at the top
		// instead of turning back.
		ground.callPanel.TriggerAction();
		PlayerLoop.Run(160);
		Assert.Equal(ElevatorManager.State.Stop, elevator.ElevatorState);
		// The car stops exactly at the top standing point with her on board. She is left
		// unparented at y = 5, and the top entrance doors are open.
		Assert.Equal(Shaft + new Vector3(0f, 5f, 2f), car.transform.position);
		Assert.Equal(5f, katya.transform.position.y);
		Assert.Null(katya.transform.parent);
		Assert.Equal(DoorState.Opened, top.elevatorEntrance.DoorsState);
		NoExceptions();
	}
}
