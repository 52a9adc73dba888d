using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A: boot, logo and intro movies.</summary>
public class BootTests : GameTest
{
	string loaded;

	PlayCutscene LogoScene(float movieSeconds)
	{
		PlayerLoop.SceneLoader = scene => loaded = scene;
		GameInfo.gameMode = GameMode.Single;
		GameObject go = Inactive("PlayCutscene", typeof(GUITexture), typeof(LevelSelector), typeof(PlayCutscene));
		go.GetComponent<LevelSelector>().options = new[] { "Lobby" };
		var movie = Resources.Load<MovieTexture>("Movies/Logo");
		movie.duration = movieSeconds;
		PlayCutscene cutscene = go.GetComponent<PlayCutscene>();
		cutscene.MovieTextureList = new List<Texture> { movie };
		go.SetActive(true);
		return cutscene;
	}

	[Fact]
	public void J01_LogoMovie_LoadsLobbyWhenItEnds()
	{
		LogoScene(2f);
		PlayerLoop.Run(60);
		Assert.Null(loaded);
		PlayerLoop.Run(90);
		Assert.Equal("Lobby", loaded);
	}

	[Fact]
	public void J01_EscTwiceWithinThreeSeconds_SkipsTheMovie()
	{
		LogoScene(60f);
		PlayerLoop.Run(10);
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(30);
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(5);
		Assert.Equal("Lobby", loaded);
	}

	[Fact]
	public void J01_SecondEscAfterThreeSeconds_OnlyArmsTheSkipAgain()
	{
		LogoScene(60f);
		PlayerLoop.Run(10);
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(200);
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(5);
		Assert.Null(loaded);
	}
}
