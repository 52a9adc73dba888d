/*
 * Drives the agent's components through a scripted player loop and checks what they do. Each test
 * builds a solo challenge-map game through Scene (a floor plus optional level content), then holds
 * or presses keys and sets mouse axes through PlayerLoop. The animator is played by hand: tests
 * set its state and root motion, or send the animation events its clips would send. They then read
 * component fields, animator parameters, the prompt label and the message label. Scene sets the
 * shared player field that every component property reads, and WeaponScene and DrawnGun build on
 * Scene. Every test ends with NoException, which scans the logged errors.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>D: the agent in the field: move, cover, climb, takedown, weapons.</summary>
public class AgentTests : GameTest
{
	/// <summary>
	/// The avatar of the current game, set by Scene or by the ledge test. Every component property
	/// below reads it, so calling one before either has run throws on a null reference.
	/// </summary>
	GameObject player;

	/// <summary>
	/// A solo game of a challenge map whose level is a floor (and the job's content), Katya spawned
	/// at its origin facing +z and standing on it.
	/// </summary>
	GameObject Scene(Action level = null)
	{
		Solo("CM_Corporate", () =>
		{
			// The floor is 40 m square and centred on the origin, so its top face is at y = 0
			// (centre −0.5, height 1) and its edges are at ±20 m.
			Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
			Loadout();
			if (level != null)
			{
				level();
			}
		});
		// The avatar is fetched only after Solo has built the level. The wait is capped at 120,
		// which is two seconds at the rate WalkTo's summary gives for its 600 (ten seconds).
		player = GameInfoHelper.GetMyAvatar();
		RunUntil(() => player.GetComponent<CharacterController>().isGrounded, 120);
		return player;
	}

	/// <summary>The level's agent spawn point gives her the Ruger.</summary>
	static void Loadout()
	{
		// The spawner is found by name, so the level must contain an object called AgentSpawner.
		// Find returns null when there is none, and GetComponent would then throw.
		GameObject.Find("AgentSpawner").GetComponent<AgentSpawner>().weapon = WeaponType.RugerMKII;
	}

	AgentLocomotionController Locomotion
	{
		get { return player.GetComponent<AgentLocomotionController>(); }
	}

	Animator PlayerAnimator
	{
		get { return player.GetComponent<Animator>(); }
	}

	string Message
	{
		// Tests compare the refusal messages the agent's actions post, such as "There is no cover
		// here.", with this label's text, word for word.
		get { return AgentHUDManager.instance.FuckUpMessages.fuckUpMessagesView.GetComponent<UILabel>().text; }
	}

	static GameObject Box(string name, Vector3 center, Vector3 size, string layer = "Default")
	{
		// The box has a collider and no renderer, and its scale stays one, so size is its extent
		// in metres and center is its world position. For example, Wall(1, 2) gives a centre of
		// (0, 1, 1.2) and a size of (4, 2, 0.4), so its front face is at z = 1.
		var go = new GameObject(name, typeof(BoxCollider));
		go.transform.position = center;
		go.GetComponent<BoxCollider>().size = size;
		go.layer = LayerMask.NameToLayer(layer);
		return go;
	}

	/// <summary>A guard the level's spawner brings in when the mission starts.</summary>
	static void Guard(Vector3 position, float yaw, bool takedownable = false)
	{
		// takedownable defaults to false, so only the takedown tests ask for a guard that can be
		// taken down.
		Spawner<AISpawnerTantalus>(position, yaw).takedownable = takedownable;
	}

	static GameObject TheGuard()
	{
		// Returns the first AI in the coordinator's list. Each test spawns at most one guard, so
		// that is him. With no guard spawned, the index throws.
		return AICoordinator.instance.allAI[0];
	}

	AgentCoverController Cover
	{
		get { return player.GetComponent<AgentCoverController>(); }
	}

	string Prompt
	{
		// Reads as empty while the label is hidden, so an expected "" means no prompt is on
		// screen, whatever text the hidden label still holds.
		get { return PromptManager.instance.promptLabel.gameObject.activeSelf ? PromptManager.instance.promptLabel.text : ""; }
	}

	TakedownController Takedown
	{
		get { return player.GetComponent<TakedownController>(); }
	}

	AgentWeaponController Weapons
	{
		get { return player.GetComponent<AgentWeaponController>(); }
	}

	/// <summary>The walk animation, as the animator plays it while she moves: its state and its root motion forward.</summary>
	void Walking(float metresPerSecond)
	{
		// Holding W alone only drives the animator's Speed. As J22_WKey shows, her position
		// changes only once this root motion is supplied, at metresPerSecond along her forward
		// axis, with no turn.
		PlayerLoop.SetAnimatorState(PlayerAnimator, 0, "Unarmed Layer.Move", "");
		PlayerLoop.SetRootMotion(PlayerAnimator, new Vector3(0f, 0f, metresPerSecond), Vector3.zero);
	}

	/// <summary>Standing still: the idle state, no root motion.</summary>
	void Idle()
	{
		PlayerLoop.SetAnimatorState(PlayerAnimator, 0, "Unarmed Layer.Idle", "Idle");
		PlayerLoop.SetRootMotion(PlayerAnimator, Vector3.zero, Vector3.zero);
	}

	/// <summary>W held, walking at that speed, until she has passed z (at most 10 s); then she stops.</summary>
	void WalkTo(float z, float metresPerSecond)
	{
		// W is held before root motion is set, so locomotion wants to move when the motion
		// arrives. Keys the caller holds, such as D in the pick-up test, stay held, and the caller
		// releases them.
		PlayerLoop.HoldKey(KeyCode.W, true);
		Walking(metresPerSecond);
		// Capped at 600, that is ten seconds. If z is never reached, she stops wherever she is.
		RunUntil(() => player.transform.position.z >= z, 600);
		PlayerLoop.HoldKey(KeyCode.W, false);
		// Idle zeroes the root motion so she does not drift after W is released. The two frames
		// that follow let the stop settle before the caller asserts.
		Idle();
		PlayerLoop.Run(2);
	}

	/// <summary>The animation event of that name, which the agent's animator sends to her scripts.</summary>
	void AnimationEvent(string name, object argument = null)
	{
		if (argument == null)
		{
			// With no argument, the method without a parameter is called. With one, the argument
			// is passed through: TakedownPullKnife gets 0, as its clip would send.
			player.SendMessage(name);
		}
		else
		{
			player.SendMessage(name, argument);
		}
		// One frame runs so that what the handler changed, such as the parent or renderer state,
		// is visible to the next assert.
		PlayerLoop.RunFrame();
	}

	/// <summary>No exception was logged (thrown out of a script, or caught and logged as an error).</summary>
	void NoException()
	{
		// With Multiline, ^ matches at every line start, so any logged line beginning "Exception:
		// " or "Error: System." fails the test. Other error lines do not. The whole log is the
		// failure message.
		Assert.False(Regex.IsMatch(errors.ToString(), "^(Exception: |Error: System\\.)", RegexOptions.Multiline), errors.ToString());
	}

	[Fact]
	public void J22_MoveKeysAndMouse_DriveAnimatorAndCamera()
	{
		Scene();
		PlayerLoop.HoldKey(KeyCode.W, true);
		PlayerLoop.Run(30);
		// Thirty frames, half a second, of W bring speed to about 1 in walk mode.
		Assert.InRange(Locomotion.speed, 0.95f, 1.01f);
		Assert.InRange(PlayerAnimator.GetFloat("Speed"), 0.95f, 1.01f);
		Assert.Equal((int)PlayerModeMode.Walk, PlayerAnimator.GetInteger("MoveMode"));
		PlayerLoop.HoldKey(KeyCode.W, false);
		PlayerLoop.HoldKey(KeyCode.D, true);
		PlayerLoop.Run(30);
		// D alone, with W released, turns the movement direction to about 90 degrees.
		Assert.InRange(Locomotion.direction, 89f, 91f);

		Transform camera = AgentCameraController.instance.transform;
		PlayerLoop.HoldKey(KeyCode.D, false);
		// The yaw is read after D is released, so only the mouse turns the camera from here.
		float yaw = camera.eulerAngles.y;
		PlayerLoop.SetAxis("Mouse X", 3f);
		PlayerLoop.Run(10);
		// An axis value of 3 for 10 frames is expected to turn the camera 30 degrees, that is 3
		// degrees a frame, with the range 29 to 31 allowing for rounding.
		Assert.InRange(Mathf.DeltaAngle(yaw, camera.eulerAngles.y), 29f, 31f);
		PlayerLoop.SetAxis("Mouse X", 0f);
		// The camera starts over the right shoulder, and one press of V moves it to the left.
		Assert.Equal(LeftRight.Right, AgentCameraController.instance.currentCameraMode.shoulder);
		PlayerLoop.PressKey(KeyCode.V);
		PlayerLoop.Run(2);
		Assert.Equal(LeftRight.Left, AgentCameraController.instance.currentCameraMode.shoulder);
		NoException();
	}

	[Fact]
	public void J22_WKey_SheWalksTheDistanceTheWalkAnimationCarriesHer()
	{
		Scene();
		Vector3 start = player.transform.position;
		// The camera's flat forward is taken before she moves, and her path is later checked
		// against it.
		Vector3 ahead = AgentCameraController.instance.GetComponent<ForwardXZ>().forward;
		PlayerLoop.HoldKey(KeyCode.W, true);
		PlayerLoop.Run(10);
		Assert.True(PlayerAnimator.GetFloat("Speed") > 0.9f);
		// After ten frames with Speed above 0.9 she has not moved at all, because no root motion
		// has been given yet.
		Assert.Equal(start, player.transform.position);

		// The walk animation, to which the animator blends at that speed, carries her 1.4 m a second.
		Walking(1.4f);
		// 1.4 m/s for 120 frames (two seconds) gives 2.8 m, within the 2.75 to 2.85 range. The ten
		// frames before this and the two after Idle add nothing, since root motion is zero then.
		PlayerLoop.Run(120);
		PlayerLoop.HoldKey(KeyCode.W, false);
		Idle();
		PlayerLoop.Run(2);
		Vector3 walked = player.transform.position - start;
		Assert.InRange(walked.magnitude, 2.75f, 2.85f);
		// The walk must follow the camera's forward to within one degree.
		Assert.InRange(Vector3.Angle(walked, ahead), 0f, 1f);
		Assert.True(player.GetComponent<CharacterController>().isGrounded);
		NoException();
	}

	[Fact]
	public void J22_CrouchKey_TogglesCrouch_NotUpUnderLowCeiling()
	{
		// A low passage three metres ahead.
		Scene(() => Box("Ceiling", new Vector3(0f, 1.5f, 5f), new Vector3(4f, 0.2f, 4f)));
		var capsule = player.GetComponent<CharacterController>();
		PlayerLoop.PressKey(KeyCode.C);
		PlayerLoop.Run(2);
		Assert.True(Locomotion.isCrouching);
		// When crouching, the controller capsule shrinks to the crouch height, and when standing
		// again it returns to 1.8.
		Assert.Equal(AgentLocomotionController.crouchCCHeight, capsule.height);
		Assert.True(PlayerAnimator.GetBool("IsCrouching"));
		PlayerLoop.PressKey(KeyCode.C);
		PlayerLoop.Run(2);
		Assert.False(Locomotion.isCrouching);
		Assert.Equal(1.8f, capsule.height);

		PlayerLoop.PressKey(KeyCode.C);
		PlayerLoop.Run(2);
		// Crouched, she walks at 1 m/s until z reaches 5, which is under the ceiling.
		WalkTo(5f, 1f);
		Assert.True(Locomotion.isCrouching);
		PlayerLoop.PressKey(KeyCode.C);
		PlayerLoop.Run(2);
		// C pressed under the ceiling leaves her crouched, with the crouch height kept, because
		// standing would push her into the ceiling.
		Assert.True(Locomotion.isCrouching);
		Assert.Equal(AgentLocomotionController.crouchCCHeight, capsule.height);
		NoException();
	}

	[Fact]
	public void J22_HoldShift_SprintsForSixSecondsThenRecovers()
	{
		Scene();
		PlayerLoop.HoldKey(KeyCode.W, true);
		PlayerLoop.HoldKey(KeyCode.LeftShift, true);
		PlayerLoop.Run(10);
		// Sprint does not start at once: it is off after 10 frames with Shift and W held, and on
		// after 20.
		Assert.False(Locomotion.isSprinting);
		PlayerLoop.Run(10);
		Assert.True(Locomotion.isSprinting);
		Assert.Equal(PlayerModeMode.Run, Locomotion.moveMode);
		Assert.True(PlayerAnimator.GetBool("IsSprinting"));
		// At four times speed, 90 frames are 90 × 4 / 60 = 6 seconds of game time, the sprint's
		// full length, after which sprinting stops and recovery begins. The scale is not reset, so
		// the frames below also run at four times speed.
		Time.timeScale = 4f;
		PlayerLoop.Run(90);
		Assert.False(Locomotion.isSprinting);
		Assert.True(Locomotion.isRecuperating);
		PlayerLoop.HoldKey(KeyCode.LeftShift, false);
		// Releasing Shift does not end recovery early: it is still on after 30 more frames (two
		// game seconds) and over 20 frames later.
		PlayerLoop.Run(30);
		Assert.True(Locomotion.isRecuperating);
		PlayerLoop.Run(20);
		Assert.False(Locomotion.isRecuperating);
		NoException();
	}

	[Fact]
	public void J22_TapShift_TogglesRunAndWalk_InjuredCannotSprint()
	{
		Scene();
		// A short tap of Shift toggles between run and walk without sprinting. Holding Shift is
		// what sprints.
		PlayerLoop.PressKey(KeyCode.LeftShift);
		PlayerLoop.Run(3);
		Assert.Equal(PlayerModeMode.Run, Locomotion.moveMode);
		Assert.False(Locomotion.isSprinting);
		PlayerLoop.PressKey(KeyCode.LeftShift);
		PlayerLoop.Run(3);
		Assert.Equal(PlayerModeMode.Walk, Locomotion.moveMode);

		// With health set to 40, holding Shift longer than the 20 frames a healthy sprint needs
		// starts no sprint and posts the message.
		player.GetComponent<PlayerHealth>().health = 40f;
		PlayerLoop.HoldKey(KeyCode.LeftShift, true);
		PlayerLoop.Run(30);
		Assert.False(Locomotion.isSprinting);
		Assert.Equal("You are too hurt to sprint.", Message);
		NoException();
	}

	/// <summary>A wall of the cover layer whose face is at z (four metres wide, centred on x = 0).</summary>
	static void Wall(float z, float height)
	{
		// The centre is set 0.2 m beyond z and the depth is 0.4 m, so the front face is exactly at
		// z and the back face at z + 0.4.
		Box("Wall", new Vector3(0f, height / 2f, z + 0.2f), new Vector3(4f, height, 0.4f), "Cover");
	}

	/// <summary>A cover point of the level (its name gives its side), facing the wall.</summary>
	static void CoverPointAt(string name, Vector3 position, bool corner)
	{
		var point = new GameObject(name, typeof(CoverPoint));
		point.transform.position = position;
		// The point's rotation is left as identity, so it faces +z, toward walls built ahead of
		// her. It is always marked as high cover.
		point.GetComponent<CoverPoint>().highCover = true;
		point.GetComponent<CoverPoint>().isCorner = corner;
	}

	/// <summary>
	/// The animator after the EnterCover trigger: the enter-cover animation of the side it was given,
	/// matched to the cover location, carries her forward that far in half a second and turns her
	/// back to the wall in the next; then its standing idle state in cover.
	/// </summary>
	void EnterCoverAnimation(float forward)
	{
		// The side comes from the parameter the cover controller set, so the played clip matches
		// the side she entered on.
		string side = PlayerAnimator.GetBool("EnterCoverRight") ? "Right" : "Left";
		PlayerLoop.SetAnimatorState(PlayerAnimator, 0, "Cover.Stand Enter Cover " + side, "Enter Cover " + side);
		// Twice the distance for 30 frames, half a second, covers exactly forward metres.
		PlayerLoop.SetRootMotion(PlayerAnimator, new Vector3(0f, 0f, forward * 2f), Vector3.zero);
		PlayerLoop.Run(30);
		// 360 degrees a second for 30 frames turns her 180 degrees, from facing the wall to her
		// back against it.
		PlayerLoop.SetRootMotion(PlayerAnimator, Vector3.zero, new Vector3(0f, 360f, 0f));
		PlayerLoop.Run(30);
		PlayerLoop.SetRootMotion(PlayerAnimator, Vector3.zero, Vector3.zero);
		PlayerLoop.SetAnimatorState(PlayerAnimator, 0, "Cover.Stand Idle " + side, "Cover");
	}

	[Fact]
	public void J23_CoverKeyAtHighWall_EntersStandingCover()
	{
		Scene(() => Wall(1f, 2f));
		PlayerLoop.PressKey(KeyCode.Space);
		PlayerLoop.Run(2);
		CoverLocation location = Cover.enterCoverLocation;
		Assert.NotNull(location);
		Assert.True(location.highCover);
		// The wall face is at z = 1, and the chosen location is about 0.44 m in front of it. Its
		// normal points back out of the wall, toward −z.
		Assert.InRange(location.position.z, 0.55f, 0.57f);
		Assert.Equal(new Vector3(0f, 0f, -1f), location.normal);
		Assert.True(PlayerAnimator.GetBool("EnterCover"));
		// A high wall enters standing cover, with EnterCoverCrouch off and no crouch.
		Assert.False(PlayerAnimator.GetBool("EnterCoverCrouch"));
		Assert.False(Locomotion.isCrouching);
		NoException();
	}

	[Fact]
	public void J23_CoverKeyNearCoverPoint_EntersAtItsCorner()
	{
		Scene(() =>
		{
			Wall(1f, 2f);
			// The point sits near where the wall cast would land but is offset in x.
			CoverPointAt("LeftCoverPoint", new Vector3(0.3f, 0f, 0.55f), false);
		});
		PlayerLoop.PressKey(KeyCode.Space);
		PlayerLoop.Run(2);
		Assert.True(Cover.enterCoverLocation.isCoverPoint);
		// The entry takes the cover point's exact position, so a nearby point overrides the
		// location cast against the wall.
		Assert.Equal(new Vector3(0.3f, 0f, 0.55f), Cover.enterCoverLocation.position);
		// Her side comes from the point: a left point sets atLeftCorner and lookingLeft, and
		// clears EnterCoverRight.
		Assert.True(Cover.atLeftCorner);
		Assert.True(Cover.lookingLeft);
		Assert.False(PlayerAnimator.GetBool("EnterCoverRight"));
		NoException();
	}

	[Fact]
	public void J23_InCover_MovesAlongTheWallToItsCornerAndPeeks()
	{
		// A high wall a metre ahead, its left end (the camera's left) a corner.
		Scene(() =>
		{
			Wall(1f, 2f);
			// The corner point is at x = −1.55, just inside the wall's left end at x = −2, and at
			// the cover depth in front of its face.
			CoverPointAt("LeftCoverPoint", new Vector3(-1.55f, 0f, 0.56f), true);
		});
		PlayerLoop.PressKey(KeyCode.Space);
		PlayerLoop.Run(2);
		// Here she enters on the wall itself, not at the point, which is out of reach.
		Assert.False(Cover.enterCoverLocation.isCoverPoint);
		// She starts at z = 0, so the animation carries her about 0.56 m forward, onto the
		// location.
		EnterCoverAnimation(Cover.enterCoverLocation.position.z - player.transform.position.z);
		PlayerLoop.Run(10);
		Assert.True(Cover.inCover);
		Assert.IsType<AgentCoverMove>(Locomotion.state);
		// Once the animation ends she is in the cover-move state, at the location's depth and
		// facing −z, her back to the wall.
		Assert.InRange(player.transform.position.z, 0.55f, 0.57f);
		Assert.InRange(Vector3.Angle(player.transform.forward, -Vector3.forward), 0f, 1f);

		// A held: she looks left, and once the animator plays the cover walk she moves along the
		// wall, her back to it.
		PlayerLoop.HoldKey(KeyCode.A, true);
		PlayerLoop.RunFrame();
		Assert.True(Cover.lookingLeft);
		// One frame of A sets her looking left and gives the animator a positive Speed.
		Assert.True(PlayerAnimator.GetFloat("Speed") > 0f);
		PlayerLoop.SetAnimatorState(PlayerAnimator, 0, "Cover.Stand Walk Left", "Cover");
		float x = player.transform.position.x;
		// After EnterCoverAnimation no root motion is supplied, so the move of more than half a
		// metre to the left is made by the cover state itself. She stays within 2 cm of the wall
		// depth while doing it.
		PlayerLoop.Run(30);
		Assert.True(player.transform.position.x < x - 0.5f);
		Assert.InRange(player.transform.position.z, 0.54f, 0.58f);
		// Runs for up to two seconds until the cover controller flags the left corner.
		RunUntil(() => PlayerAnimator.GetBool("AtLeftCorner"), 120);
		PlayerLoop.HoldKey(KeyCode.A, false);
		PlayerLoop.SetAnimatorState(PlayerAnimator, 0, "Cover.Stand Idle Left", "Cover");
		Assert.True(Cover.atLeftCorner);
		// The flag comes on within 0.3 m of the corner point, before she reaches it.
		Assert.True(player.transform.position.x < -1.25f);

		// Near the corner she is drawn onto it.
		PlayerLoop.Run(30);
		// Over the next half second she is pulled onto the corner point's x, to within 1 cm.
		Assert.InRange(player.transform.position.x, -1.56f, -1.54f);
		Assert.True(Cover.atLeftCorner);

		// At the corner the animator peeks around it.
		PlayerLoop.SetAnimatorState(PlayerAnimator, 0, "Cover.Stand Peek Left", "Cover");
		PlayerLoop.Run(2);
		Assert.True(Cover.inCover);
		Assert.True(Cover.atLeftCorner);
		// At the corner, the current cover point is the level's only CoverPoint, and the
		// move-around prompt shows.
		Assert.Same(Cover.currentCoverPoint, UnityEngine.Object.FindObjectOfType<CoverPoint>());
		Assert.Equal("Move around corner", Prompt);

		// Space held at the corner moves her around it; let go before half a second, the move
		// goes on and she does not leave cover.
		PlayerLoop.HoldKey(KeyCode.Space, true);
		// Twenty frames, a third of a second, of Space starts the move around the corner at speed
		// 1.
		PlayerLoop.Run(20);
		Assert.True(((AgentCoverMove)Locomotion.state).movingAroundCorner);
		Assert.Equal(1f, Locomotion.speed);
		PlayerLoop.HoldKey(KeyCode.Space, false);
		PlayerLoop.RunFrame();
		// Releasing Space before half a second neither exits cover nor stops the move already
		// under way.
		Assert.False(((AgentCoverMove)Locomotion.state).exiting);
		Assert.True(((AgentCoverMove)Locomotion.state).movingAroundCorner);
		NoException();
	}

	[Fact]
	public void J23_OpenGroundRefused_LowWallCrouches_LongPressIgnored()
	{
		// A low wall three metres ahead.
		Scene(() => Wall(3f, 1f));
		PlayerLoop.PressKey(KeyCode.Space);
		PlayerLoop.Run(2);
		// From z = 0 the wall is three metres away, too far, so no location is chosen and the
		// refusal is posted.
		Assert.Null(Cover.enterCoverLocation);
		Assert.Equal("There is no cover here.", Message);

		// She walks until z reaches 2.2, about 0.8 m from the face.
		WalkTo(2.2f, 1.4f);
		PlayerLoop.HoldKey(KeyCode.Space, true);
		// A press of 40 frames, two thirds of a second, is a long press and enters no cover.
		PlayerLoop.Run(40);
		PlayerLoop.HoldKey(KeyCode.Space, false);
		PlayerLoop.Run(2);
		Assert.Null(Cover.enterCoverLocation);

		PlayerLoop.PressKey(KeyCode.Space);
		PlayerLoop.Run(2);
		Assert.False(Cover.enterCoverLocation.highCover);
		// A tap in range enters low cover, which crouches her and sets EnterCoverCrouch.
		Assert.True(Locomotion.isCrouching);
		Assert.True(PlayerAnimator.GetBool("EnterCoverCrouch"));
		NoException();
	}

	/// <summary>The agent facing an obstacle one metre ahead.</summary>
	ClimbController ClimbScene(float height, float depth)
	{
		// The obstacle's centre is offset by half its depth, so its near face is always at z = 1
		// and its top is at height.
		Scene(() => Box("Obstacle", new Vector3(0f, height / 2f, 1f + depth / 2f), new Vector3(4f, height, depth)));
		// Two frames let the climb check see the obstacle before the prompt is read.
		PlayerLoop.Run(2);
		return player.GetComponent<ClimbController>();
	}

	[Fact]
	public void J24_ClimbKeyAtLowWall_VaultsOverIt()
	{
		ClimbController climb = ClimbScene(1f, 0.3f);
		int low = 0;
		climb.LowObstacleClimbingEvent += () => low++;
		Assert.Contains("Vault", Prompt);
		PlayerLoop.PressKey(KeyCode.Q);
		PlayerLoop.Run(2);
		Assert.True(climb.IsClimbing);
		Assert.Equal(1, low);
		// The character controller is off for the whole climb, so the animation moves her through
		// the obstacle, and it comes back on when the climb ends.
		Assert.False(player.GetComponent<CharacterController>().enabled);
		Assert.True(PlayerAnimator.GetBool("Vault"));
		// ClimbHeight carries the obstacle's height, 1 m here, to the animator.
		Assert.Equal(1f, PlayerAnimator.GetFloat("ClimbHeight"));
		// 101 frames is the wait used here for the vault to finish.
		PlayerLoop.Run(101);
		Assert.False(climb.IsClimbing);
		Assert.True(player.GetComponent<CharacterController>().enabled);
		NoException();
	}

	[Fact]
	public void J24_ClimbKeyAtHighBlock_MantlesOntoIt()
	{
		// A 1.5 m block, 2 m deep, is too deep to vault, so she mantles onto it.
		ClimbController climb = ClimbScene(1.5f, 2f);
		int high = 0;
		climb.HighObstacleClimbingEvent += () => high++;
		Assert.Contains("Climb", Prompt);
		PlayerLoop.PressKey(KeyCode.Q);
		PlayerLoop.Run(2);
		Assert.True(climb.IsClimbing);
		Assert.Equal(1, high);
		Assert.True(PlayerAnimator.GetBool("Mantle"));
		Assert.False(PlayerAnimator.GetBool("Vault"));
		Assert.Equal(1.5f, PlayerAnimator.GetFloat("ClimbHeight"));
		Assert.False(Locomotion.isCrouching);
		NoException();
	}

	[Fact]
	public void J24_WallTooHigh_NoClimbAndMessage()
	{
		ClimbController climb = ClimbScene(3f, 0.3f);
		// At 3 m the wall is past climbing height: no prompt, and Q only posts the message.
		Assert.Equal("", Prompt);
		PlayerLoop.PressKey(KeyCode.Q);
		PlayerLoop.Run(2);
		Assert.False(climb.IsClimbing);
		Assert.Equal("There is nothing to climb here.", Message);
		NoException();
	}

	[Fact]
	public void J24_J31_WalksOffALedge_FallsSixMetresAndLandsHurt()
	{
		// She starts on a ledge two metres deep, six metres above the ground.
		Solo("CM_Corporate", () =>
		{
			// The ledge's top is at y = 0 and its edges are at z = ±2. The ground's top is at y =
			// −6.
			Box("Ledge", new Vector3(0f, -0.5f, 0f), new Vector3(4f, 1f, 4f));
			Box("Ground", new Vector3(0f, -6.5f, 0f), new Vector3(40f, 1f, 40f));
			Loadout();
		});
		player = GameInfoHelper.GetMyAvatar();
		RunUntil(() => player.GetComponent<CharacterController>().isGrounded, 120);
		PlayerHealth health = player.GetComponent<PlayerHealth>();
		Assert.Equal(100f, health.health);

		// Walking off its edge; once the falling controller has her falling, the animator plays the fall.
		PlayerLoop.HoldKey(KeyCode.W, true);
		Walking(1.4f);
		// She drops below y = 0 once she passes the ledge edge at z = 2, and the assert allows up
		// to 2.6.
		RunUntil(() => player.transform.position.y < 0f, 300);
		Assert.InRange(player.transform.position.z, 2f, 2.6f);
		PlayerLoop.HoldKey(KeyCode.W, false);
		// The falling state with zero root motion leaves her fall to the controller's own
		// movement.
		PlayerLoop.SetAnimatorState(PlayerAnimator, 0, "Unarmed Layer.Falling", "");
		PlayerLoop.SetRootMotion(PlayerAnimator, Vector3.zero, Vector3.zero);
		// Runs for up to five seconds until the landing deals damage.
		RunUntil(() => health.health < 100f, 300);
		Assert.True(player.GetComponent<CharacterController>().isGrounded);
		Assert.InRange(player.transform.position.y, -6.01f, -5.99f);
		// A six-metre fall takes exactly half her 100 health, leaves her conscious, and sets both
		// Land and HardFall.
		Assert.Equal(50f, health.health);
		Assert.True(health.IsConscious());
		Assert.True(PlayerAnimator.GetBool("Land"));
		Assert.True(PlayerAnimator.GetBool("HardFall"));

		// The animator passes to the hard landing: no second fall, no more damage.
		PlayerLoop.SetAnimatorNextState(PlayerAnimator, 0, "Unarmed Layer.Hard Landing", "Landing");
		PlayerLoop.RunFrame();
		PlayerLoop.SetAnimatorState(PlayerAnimator, 0, "Unarmed Layer.Hard Landing", "Landing");
		PlayerLoop.Run(30);
		Assert.Equal(50f, health.health);
		NoException();
	}

	/// <summary>A guard standing 1.5 m ahead of the agent, turned by yaw (0: his back to her), that can be taken down.</summary>
	GameObject TakedownScene(float guardYaw)
	{
		// At yaw 0 the guard faces +z, away from her. At 180 he faces her. At −90 his forward is
		// −x and his right is +z, so she, at −z from him, is on his left.
		Scene(() => Guard(new Vector3(0f, 0f, 1.5f), guardYaw, true));
		PlayerLoop.Run(2);
		return TheGuard();
	}

	[Fact]
	public void J25_ClickBehindGuard_KnocksHimOut()
	{
		GameObject guard = TakedownScene(0f);
		int nonLethal = 0;
		GameObject over = null;
		Takedown.NonLethalTakeDownEvent += () => nonLethal++;
		Takedown.TakeDownOverEvent += victim => over = victim;
		// From behind, a click offers and performs the non-lethal knock-out.
		Assert.Contains("Knock out", Prompt);
		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(2);
		Assert.True(Takedown.inTakedown);
		Assert.Equal(1, nonLethal);
		// The knocked-out guard is unconscious and no longer in the coordinator's active list.
		Assert.False(guard.GetComponent<AIHealth>().IsConscious());
		Assert.DoesNotContain(guard, AICoordinator.instance.activeAI);
		Assert.True(PlayerAnimator.GetBool("NonlethalTakedown"));
		Assert.True(guard.GetComponentInChildren<Animator>().GetBool("NonlethalTakedown"));
		// TakedownMode 0 marks a takedown from behind.
		Assert.Equal(0f, PlayerAnimator.GetFloat("TakedownMode"));
		Renderer blade = Takedown.KnifeGO.GetComponentInChildren<SkinnedMeshRenderer>();
		// The knife's blade renderer is hidden until the pull-knife event shows it, and the hide
		// event hides it again.
		Assert.False(blade.enabled);
		AnimationEvent("TakedownPullKnife", 0);
		Assert.True(blade.enabled);
		AnimationEvent("TakedownHideKnife");
		Assert.False(blade.enabled);
		// Locomotion is off for the whole takedown.
		Assert.False(Locomotion.enabled);
		// At five times speed, 61 frames are about 5.1 seconds of game time, after which the
		// takedown is over. TakeDownOverEvent then passes the guard, and locomotion is back on.
		Time.timeScale = 5f;
		PlayerLoop.Run(61);
		Assert.False(Takedown.inTakedown);
		Assert.Same(guard, over);
		Assert.True(Locomotion.enabled);
		NoException();
	}

	[Fact]
	public void J25_HoldAtGuardsLeft_KillsHimFromTheSide()
	{
		GameObject guard = TakedownScene(-90f);
		int lethal = 0, left = 0;
		Takedown.LethalTakeDownEvent += () => lethal++;
		Takedown.LeftTakeDownEvent += () => left++;
		PlayerLoop.HoldKey(KeyCode.Mouse0, true);
		// A held button starts nothing after 25 frames and has started the takedown by 35. A hold
		// of about half a second makes it lethal.
		PlayerLoop.Run(25);
		Assert.False(Takedown.inTakedown);
		PlayerLoop.Run(10);
		Assert.True(Takedown.inTakedown);
		PlayerLoop.HoldKey(KeyCode.Mouse0, false);
		PlayerLoop.Run(2);
		Assert.Equal(1, lethal);
		Assert.Equal(1, left);
		// TakedownMode 1 marks the takedown from his left side. The lethal takedown leaves his
		// health at exactly 0.
		Assert.Equal(1f, PlayerAnimator.GetFloat("TakedownMode"));
		Assert.True(PlayerAnimator.GetBool("LethalTakedown"));
		Assert.False(PlayerAnimator.GetBool("NonlethalTakedown"));
		Assert.Equal(0f, guard.GetComponent<AIHealth>().health);
		NoException();
	}

	[Fact]
	public void J25_GuardFacingAgent_NoTakedown()
	{
		GameObject guard = TakedownScene(180f);
		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(2);
		// With the guard facing her there is no prompt, and a click does nothing to him.
		Assert.Equal("", Prompt);
		Assert.False(Takedown.inTakedown);
		Assert.True(guard.GetComponent<AIHealth>().IsConscious());
		NoException();
	}

	[Fact]
	public void J25_GuardBehindGlass_NoPromptUntilTheGlassIsGone()
	{
		GameObject glass = null;
		Scene(() =>
		{
			Guard(new Vector3(0f, 0f, 1.5f), 0f, true);
			// A thin pane on the Glass layer stands halfway between her and the guard, and while
			// it stands no prompt shows.
			glass = Box("Glass", new Vector3(0f, 1f, 0.75f), new Vector3(2f, 2f, 0.05f), "Glass");
		});
		PlayerLoop.Run(2);
		Assert.Equal("", Prompt);
		// Destroy takes effect at the end of the frame, so three frames run before the prompt is
		// read.
		UnityEngine.Object.Destroy(glass);
		PlayerLoop.Run(3);
		Assert.Contains("Knock out", Prompt);
		// Only the prompt appeared, with nothing pressed, so the guard is still conscious.
		Assert.True(TheGuard().GetComponent<AIHealth>().IsConscious());
		NoException();
	}

	/// <summary>The holstered Ruger the mission's loadout gives her, and the level's content.</summary>
	Weapon WeaponScene(Action level = null)
	{
		Scene(level);
		PlayerLoop.Run(2);
		// The holster slot holds the gun's game object. Tests compare it with gun.gameObject.
		return player.GetComponent<Inventory>().holster.GetComponent<Weapon>();
	}

	[Fact]
	public void J26_DrawKey_UnholstersGun_HolsterKeyPutsItBack()
	{
		Weapon gun = WeaponScene();
		Inventory inventory = player.GetComponent<Inventory>();
		Assert.Null(Weapons.currentWeapon);
		Assert.Equal(WeaponType.RugerMKII, gun.weaponType);
		// The loadout gives six magazines.
		Assert.Equal(6, inventory.AllMagazines.Count);
		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		// The key only sets Unholster, and the gun moves to her hand only when the WeaponUnholster
		// event arrives.
		Assert.True(PlayerAnimator.GetBool("Unholster"));
		AnimationEvent("WeaponUnholster");
		Assert.Same(gun, Weapons.currentWeapon);
		Assert.Null(inventory.holster);
		Assert.Same(player.GetComponent<Joints>().rightHand, gun.transform.parent);
		Assert.Equal(AmmunitionType.Ball, gun.chamberedRound);
		// Drawing leaves a Ball round chambered and 9 rounds in the current magazine, which is the
		// first in the list.
		Assert.Equal(9, gun.currentMagazine.currentBulletCount);
		Assert.Same(gun.currentMagazine, inventory.AllMagazines[0]);

		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		Assert.True(PlayerAnimator.GetBool("Holster"));
		AnimationEvent("WeaponHolster");
		Assert.Null(Weapons.currentWeapon);
		// Holstering parents the gun back to the holster joint and fills the holster slot.
		Assert.Same(gun.gameObject, inventory.holster);
		Assert.Same(player.GetComponent<Joints>().holster, gun.transform.parent);
		NoException();
	}

	/// <summary>The gun drawn (key, then the animation's unholster event), a few seconds into the level.</summary>
	Weapon DrawnGun(Action level = null)
	{
		Weapon gun = WeaponScene(level);
		// Ten times speed for 15 frames lets 2.5 game seconds pass before drawing, and the scale
		// goes back to 1 before any input.
		Time.timeScale = 10f;
		PlayerLoop.Run(15);
		Time.timeScale = 1f;
		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		AnimationEvent("WeaponUnholster");
		return gun;
	}

	void Reload()
	{
		// The three reload events in the order the reload clip sends them: release, insert, slide.
		AnimationEvent("ReleaseMagazineEvent");
		AnimationEvent("MagazineInsertEvent");
		AnimationEvent("SlideActionEvent");
	}

	[Fact]
	public void J26_AimButton_AimsOnlyWithGunDrawn()
	{
		WeaponScene();
		PlayerLoop.HoldKey(KeyCode.Mouse1, true);
		PlayerLoop.Run(3);
		// With no gun drawn, the aim button only zooms the camera.
		Assert.True(AgentCameraController.instance.GetComponent<ZoomController>().isZooming);
		Assert.False(Weapons.isAiming);
		PlayerLoop.HoldKey(KeyCode.Mouse1, false);
		PlayerLoop.Run(2);

		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		AnimationEvent("WeaponUnholster");
		PlayerLoop.HoldKey(KeyCode.Mouse1, true);
		PlayerLoop.Run(20);
		Assert.True(Weapons.isAiming);
		Assert.True(PlayerAnimator.GetBool("IsAiming"));
		// With the gun drawn, aiming switches locomotion to strafing and the camera to zoom mode.
		Assert.IsType<AgentStrafe>(Locomotion.state);
		Assert.IsType<ZoomCameraMode>(AgentCameraController.instance.currentCameraMode);
		PlayerLoop.HoldKey(KeyCode.Mouse1, false);
		PlayerLoop.Run(2);
		Assert.False(Weapons.isAiming);
		NoException();
	}

	[Fact]
	public void J26_AimAndShoot_HitsTheGuardAndCostsARound()
	{
		// A guard three metres ahead, his back to her, in the sights of her camera over her right shoulder.
		Weapon gun = DrawnGun(() => Guard(new Vector3(0.4f, 0f, 3f), 0f));
		AIHealth guard = TheGuard().GetComponent<AIHealth>();
		float before = guard.health;
		int fired = 0;
		Weapons.FireEvent += () => fired++;

		// The aim button held for a second, till the sights are steady; the animator strafes, aiming.
		PlayerLoop.HoldKey(KeyCode.Mouse1, true);
		PlayerLoop.Run(60);
		Assert.True(Weapons.isAiming);
		Assert.True(PlayerAnimator.GetBool("IsAiming"));
		// Until the animator has passed to its aiming state, a click fires nothing.
		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(2);
		// While the animator has not passed to the aiming state, a click fires nothing and costs
		// no round.
		Assert.Equal(0, fired);
		Assert.Equal(9, gun.currentMagazine.currentBulletCount);
		// In the standing strafe, where IsAiming takes it, the click fires.
		PlayerLoop.SetAnimatorState(PlayerAnimator, 0, "Walk.Stand Strafe", "");
		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(2);
		Assert.Equal(1, fired);
		Assert.True(PlayerAnimator.GetBool("Shoot"));
		// The shot takes one round from the magazine (9 to 8) and chambers a new Ball round.
		Assert.Equal(8, gun.currentMagazine.currentBulletCount);
		Assert.Equal(AmmunitionType.Ball, gun.chamberedRound);
		Assert.True(guard.health < before);
		NoException();
	}

	[Fact]
	public void J26_ReloadKey_LoadsTheFullestMagazine()
	{
		Weapon gun = DrawnGun();
		Inventory inventory = player.GetComponent<Inventory>();
		Magazine loaded = gun.currentMagazine;
		Magazine full = inventory.AllMagazines[2];
		int reloads = 0;
		Weapons.ReloadingEvent += () => reloads++;
		PlayerLoop.HoldKey(KeyCode.R, true);
		PlayerLoop.Run(3);
		// Holding R for three frames selects index 2, the fullest magazine by this test's name.
		Assert.Equal(2, Weapons.selectedMagazineIndex);
		PlayerLoop.HoldKey(KeyCode.R, false);
		PlayerLoop.Run(2);
		Assert.Equal(1, reloads);
		Assert.True(Weapons.IsReloading);
		Assert.True(PlayerAnimator.GetBool("Reload"));
		Assert.Same(full, gun.currentMagazine);
		// Releasing R swaps the chosen magazine into slot 0 and the one it replaces into slot 2,
		// and the old magazine keeps its 9 rounds.
		Assert.Same(full, inventory.AllMagazines[0]);
		Assert.Same(loaded, inventory.AllMagazines[2]);
		Assert.Equal(9, loaded.currentBulletCount);
		Reload();
		Assert.False(Weapons.IsReloading);
		Assert.Equal(AmmunitionType.Ball, gun.chamberedRound);
		// After the events, reloading has ended with a Ball round chambered and 10 rounds in the
		// new magazine.
		Assert.Equal(10, gun.currentMagazine.currentBulletCount);
		NoException();
	}

	[Fact]
	public void J26_ReloadAndWheel_LoadsTheChosenMagazine()
	{
		Weapon gun = DrawnGun();
		Inventory inventory = player.GetComponent<Inventory>();
		Magazine airfoil = inventory.AllMagazines[3];
		PlayerLoop.HoldKey(KeyCode.R, true);
		PlayerLoop.Run(2);
		// One frame with the wheel at +1, then one at 0, moves the selection by one, from 2 to 3.
		PlayerLoop.SetAxis("Mouse ScrollWheel", 1f);
		PlayerLoop.RunFrame();
		PlayerLoop.SetAxis("Mouse ScrollWheel", 0f);
		PlayerLoop.RunFrame();
		Assert.Equal(3, Weapons.selectedMagazineIndex);
		PlayerLoop.HoldKey(KeyCode.R, false);
		PlayerLoop.Run(2);
		Reload();
		Assert.Same(airfoil, gun.currentMagazine);
		Assert.Equal(AmmunitionType.Airfoil, gun.currentMagazine.ammoType);
		// The round already chambered stays, so the chamber holds Ball even though the new
		// magazine holds Airfoil.
		Assert.Equal(AmmunitionType.Ball, gun.chamberedRound);
		NoException();
	}

	[Fact]
	public void J26_DropKey_DropsGunToTheFloor_PickUpTakesItBack()
	{
		Weapon gun = DrawnGun();
		GameObject pickable = gun.CurrentWeaponController.GetComponent<GunAttachments>().pickableGun;
		PlayerLoop.PressKey(KeyCode.Tab);
		PlayerLoop.Run(2);
		Assert.True(PlayerAnimator.GetBool("DropWeapon"));
		AnimationEvent("DropGunEvent");
		// Thirty frames after DropGunEvent the gun has no parent and lies at the floor's height, y
		// = 0. Its pickable object is shown.
		PlayerLoop.Run(30);
		Assert.Null(Weapons.currentWeapon);
		Assert.Null(gun.transform.parent);
		Assert.InRange(gun.transform.position.y, -0.01f, 0.01f);
		Assert.True(pickable.activeSelf);
		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		// With nothing in hand, the draw key only posts the message.
		Assert.Equal("You have no weapon to draw.", Message);

		// Where the gun lies she is told she can pick it up; from a few steps off she walks up to it
		// at a slant (W and D, facing 45 degrees) and takes it with the interaction key.
		Assert.Equal("Pick up weapon", Prompt);
		// She is moved 3 m back in x and in z and turned 45 degrees, so her forward points at the
		// gun. From there the prompt is gone.
		player.transform.position = gun.transform.position - new Vector3(3f, 0f, 3f);
		player.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
		PlayerLoop.Run(2);
		Assert.Equal("", Prompt);
		PlayerLoop.HoldKey(KeyCode.D, true);
		// D, and the W that WalkTo holds, move her at 1 m/s until she is within half a metre of
		// the gun in z.
		WalkTo(gun.transform.position.z - 0.5f, 1f);
		PlayerLoop.HoldKey(KeyCode.D, false);
		Assert.Equal("Pick up weapon", Prompt);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(PlayerAnimator.GetBool("PickUp"));
		AnimationEvent("Pickup");
		Assert.Same(gun, Weapons.currentWeapon);
		Assert.Same(player.GetComponent<Joints>().rightHand, gun.transform.parent);
		// After the Pickup event the gun is back in her right hand and its pickable object is
		// hidden again.
		Assert.False(pickable.activeSelf);
		// Besides exceptions, the prompt text must also have been found in the localization file.
		Assert.DoesNotContain("not found in the prompt localization xml", errors.ToString());
		NoException();
	}

	[Fact]
	public void J26_FireWithNoAmmoLeft_PostsNoAmmoMessage()
	{
		DrawnGun();
		foreach (Magazine magazine in player.GetComponent<Inventory>().AllMagazines)
		{
			// Emptying every magazine before the click leaves nothing to fire or reload with.
			magazine.currentBulletCount = 0;
		}
		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(2);
		Assert.Equal("No ammunition left for this weapon.", Message);
		NoException();
	}

	[Fact]
	public void J26_SaveThenLoad_GivesBackGunInHandAndMagazines()
	{
		Weapon gun = DrawnGun();
		Inventory inventory = player.GetComponent<Inventory>();
		Magazine loaded = gun.currentMagazine;
		// A count unlike any loadout value shows that the save carries the live round count.
		loaded.currentBulletCount = 4;
		var data = new MissionSaveData();
		// Both saves write into the same data, weapons first, and both loads read from it in the
		// same order.
		Weapons.SaveData(ref data);
		inventory.SaveData(ref data);

		Weapons.LoadData(data);
		inventory.LoadData(data);
		PlayerLoop.Run(2);
		Weapon restored = Weapons.currentWeapon;
		// Loading builds a new weapon rather than reusing the old one. It keeps the type, the
		// chambered round, the 4 rounds and the magazine's slot 0.
		Assert.NotSame(gun, restored);
		Assert.Equal(WeaponType.RugerMKII, restored.weaponType);
		Assert.Equal(AmmunitionType.Ball, restored.chamberedRound);
		Assert.Equal(4, restored.currentMagazine.currentBulletCount);
		Assert.Same(restored.currentMagazine, inventory.AllMagazines[0]);
		Assert.Equal(6, inventory.AllMagazines.Count);
		// All six magazines come back in order, with the Airfoil one last, and the holster stays
		// empty because the gun was in her hand when saved.
		Assert.Equal(AmmunitionType.Airfoil, inventory.AllMagazines[5].ammoType);
		Assert.Null(inventory.holster);
		NoException();
	}
}
