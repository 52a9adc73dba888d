/*
 * Checks that the start logo scene moves on to the lobby when its movie ends or when Escape is
 * pressed twice in time, and that the rogue ending cinematic leads back to the lobby. Each test
 * steps frames through PlayerLoop and checks the loaded level name.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>A: boot, logo and ending movies.</summary>
public class BootTests : GameTest
{
	// The game's first scene, its logo movie of the given length.
	static void Logo(float movieSeconds)
	{
		MovieTexture movie = Resources.Load<MovieTexture>("Movies/StartLogo");
		// The movie's length decides when the scene moves on: with 2 seconds, the logo is still up
		// after 60 frames and the lobby is loaded after 90 more.
		movie.duration = movieSeconds;
		PlayerLoop.RegisterAsset("Movies/StartLogo", movie);
		Load("StartLogo");
	}

	[Fact]
	public void J01_LogoMovie_LoadsLobbyWhenItEnds()
	{
		Logo(2f);
		PlayerLoop.Run(60);
		Assert.Equal("StartLogo", Application.loadedLevelName);
		PlayerLoop.Run(90);
		Assert.Equal("Lobby", Application.loadedLevelName);
	}

	[Fact]
	public void J01_EscTwiceWithinThreeSeconds_SkipsTheMovie_LaterOnlyArmsTheSkipAgain()
	{
		Logo(60f);
		PlayerLoop.Run(10);
		PlayerLoop.PressKey(KeyCode.Escape);
		// After 200 frames the second Escape comes too late to skip and only arms the skip again,
		// so the third Escape, 30 frames later, skips the movie.
		PlayerLoop.Run(200);
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(5);
		Assert.Equal("StartLogo", Application.loadedLevelName);
		PlayerLoop.Run(30);
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(5);
		Assert.Equal("Lobby", Application.loadedLevelName);
	}

	[Fact]
	public void J01_EndingMovie_AfterTheLastMission_PlaysThenLeadsToTheLobby()
	{
		Solo("CM_Loft");
		// The evaluation's way on after the last mission on the rogue branch.
		LevelTransition.instance.SelectNewLevel(GameLevels.EndCinematicRogue.ToString());
		LevelTransition.instance.LoadSelectedLevel();
		RunUntil(() => Application.loadedLevelName == "EndCinematicRogue");
		Assert.False(MissionFlowManager.gameHasStarted);
		RunUntil(() => Application.loadedLevelName == "Lobby", 600);
		Assert.Equal("Lobby", Application.loadedLevelName);
		NoExceptions();
	}
}
