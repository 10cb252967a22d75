using FruitGarden;
using LuaFramework;
using UnityEngine;
using Xunit;

namespace FruitGarden.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void FirstLaunchShowsHomePageAndStoresStartValues()
        {
            using Game game = new Game();
            string screen = game.Run("wait 2", "show");
            Assert.Contains("page HomePage", screen);
            Assert.DoesNotContain("error", screen);
            Assert.Equal(0, game.Errors);
            Assert.Equal(1, PlayerPrefs.GetInt(InitScript.FIRST_LAUNCH, -1));
            Assert.Equal(1, InitScript.GetCurrentLevel());
            Assert.Equal(AppConst.CoinCount, InitScript.GetCoinsCount());
            Assert.Equal(AppConst.Prop1Count, PlayerPrefs.GetInt(PropType.HAMMER + "count", -1));
            Assert.Equal(AppConst.Prop2Count, PlayerPrefs.GetInt(PropType.CROSS + "count", -1));
            Assert.Equal(AppConst.Prop3Count, PlayerPrefs.GetInt(PropType.COLORFUL + "count", -1));
            Assert.Contains("\"" + InitScript.COINS + "\"", System.IO.File.ReadAllText(game.Prefs));
        }

        [Fact]
        public void SecondLaunchKeepsWhatWasSaved()
        {
            using Game first = new Game();
            first.Run("wait 2");
            InitScript.AddCoinsCount(-123);
            PlayerPrefs.SetInt(InitScript.CURRENT_LEVEL, 7);
            using Game second = new Game(first.Prefs);
            string screen = second.Run("wait 2", "show");
            Assert.Contains("page HomePage", screen);
            Assert.Equal(7, InitScript.CurrentLevel);
            Assert.Equal(AppConst.CoinCount - 123, InitScript.GetCoinsCount());
            Assert.Equal(AppConst.Prop1Count, PlayerPrefs.GetInt(PropType.HAMMER + "count", -1));
            Assert.Equal(0, second.Errors);
        }

        [Fact]
        public void LevelCompleteKeepsTheBestStarsAndScoreAndNeverLowersProgress()
        {
            using Game game = new Game();
            game.Run("wait 1");
            InitScript.LevelComplete(new LevelCompleteData(1, 2, 900));
            InitScript.LevelComplete(new LevelCompleteData(1, 1, 400));
            Assert.Equal(new[] { 2, 900, 2 }, new[] { InitScript.GetStarCount(1), InitScript.GetScore(1), InitScript.GetCurrentLevel() });
            InitScript.LevelComplete(new LevelCompleteData(1, 3, 1000));
            Assert.Equal(new[] { 3, 1000, 2 }, new[] { InitScript.GetStarCount(1), InitScript.GetScore(1), InitScript.GetCurrentLevel() });
            InitScript.LevelComplete(new LevelCompleteData(InitScript.MaxLevel + 1, 3, 1000));
            Assert.Equal(-1, InitScript.GetStarCount(InitScript.MaxLevel + 1));
        }

        [Fact]
        public void StartingALevelPastTheLastFileOpensNothing()
        {
            using Game game = new Game();
            game.Run("wait 1");
            Assert.NotNull(Resources.Load("Levels/" + InitScript.MaxLevel));
            AppFacade.Instance.SendMessageCommand("StartGame", InitScript.MaxLevel + 1);
            Assert.StartsWith("page HomePage", game.Run("wait 1", "show"));
            Assert.Equal(0, game.Errors);
        }
    }
}
