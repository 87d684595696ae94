/*
 * Boots at the splash, level 0, without a race, and checks that the main menu in level 1 takes
 * over after four seconds with the menu song playing.
 */
using UnityEngine;
using Xunit;

public class StartUpTests : Play
{
	[Fact]
	public void SplashGivesWayToTheMainMenuWithMusic()
	{
		Start(false);
		Assert.Equal(0, Application.loadedLevel);
		Do("wait 2");
		Assert.Equal(0, Application.loadedLevel);
		Do("wait 2");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("Panel Main", Do("look"));
		Assert.True(MusicPlayer.music.isPlaying);
		Assert.Same(PersistentManager.menuMusicStatic.theSong, MusicPlayer.music.clip);
	}
}
