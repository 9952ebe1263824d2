/*
 * Reads level 1 through LevelInfo inside a game run, checks its order target, grid size and moves,
 * and expects null for a missing level.
 */
using Xunit;

namespace Game.Tests
{
	public class LevelDataTests
	{
		[Fact]
		public void LevelFileIsReadThroughResources()
		{
			using (new GameRun())
			{
				LevelInfo level = LevelInfo.GetLevelInfo(1);
				Assert.Equal(LevelTargetType.ORDER, level.m_LevelTarget.m_TargetType);
				Assert.Equal(level.m_Width * level.m_Height, level.m_TileType.Count);
				Assert.True(level.m_LevelTarget.m_Moves > 0);
				Assert.Null(LevelInfo.GetLevelInfo(9999));
			}
		}
	}
}
