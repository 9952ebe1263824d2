/*
 * Drives one scripted session through GameRun, checking the active scene and UI text between
 * steps, and finishes by requiring that Host recorded no errors.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		// The README's session: FirstScene, Play, the map, level 1 through its popup and the loading
		// screen, the tutorial's move, then a swap of two tiles.
		[Fact]
		public void FirstSceneLeadsToALevelWhereASwapClearsAMatch()
		{
			// The using block disposes the run even when an assertion throws.
			using (GameRun game = new GameRun("FirstScene"))
			{
				game.Do("frames 200\ncall Title FirstScene.OnPlay\nframes 60\ntap -2 0");
				Assert.True(game.Find<UILevelInfo>("Canvas/LevelInfo").gameObject.activeSelf);
				game.Do("call Canvas/LevelInfo UILevelInfo.OnPlay\nwait 6");
				Assert.Equal("PlayScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				game.Do("call UIIngame/Tutorial UITutorial.OnEnd11\ncall UIIngame/Tutorial UITutorial.OnEnd12\n" +
					"call UIIngame/Tutorial UITutorial.OnEnd13\ncall UIIngame/Tutorial UITutorial.OnEnd14\nwait 3");
				// The move counter starts at 2 here, so the drop to 1 below shows the swap was
				// spent as a move.
				Assert.Equal("2", game.Find<Text>("UIIngame/Moves").text);
				Assert.Equal("0", game.Find<Text>("UIIngame/Orders/Order1/Quantity").text);

				game.Do("tap 2.336 -2.42\ntap 3.504 -2.42\nframes 2");
				Assert.Equal("1", game.Find<Text>("UIIngame/Moves").text);
				// The order quantity is read only after this wait.
				game.Do("wait 3");
				Assert.Equal("0", game.Find<Text>("UIIngame/Orders/Order2/Quantity").text);
				// This is checked last, so it covers every step above.
				Assert.Equal(0, Host.ErrorCount);
			}
		}
	}
}
