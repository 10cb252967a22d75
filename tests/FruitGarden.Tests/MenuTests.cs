using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using FruitGarden;
using Newtonsoft.Json;
using PribeZa.UI;
using UnityEngine;
using Xunit;

namespace FruitGarden.Tests
{
    public class MenuTests
    {
        const string UI = "UIRoot/Canvas/NormalRoot/", Groups = UI + "LevelPage/Scroll View/Viewport/Content/", Levels = UI + "GameLevelPage/LevelRoot/Scroll View/Viewport/Content/";

        /// <summary>Launches on a prefs file holding a saved game with these keys and values.</summary>
        static Game Launch(params object[] kv)
        {
            string path = Path.Combine(Path.GetTempPath(), "fruitgarden-" + Guid.NewGuid() + ".json");
            File.WriteAllText(path, JsonConvert.SerializeObject(Enumerable.Range(0, kv.Length / 2).ToDictionary(i => (string)kv[2 * i], i => kv[2 * i + 1])));
            return new Game(path);
        }

        static GameObject Obj(string path)
        {
            return Engine.Roots.First(r => r.name == "UIRoot").transform.Find(path.Substring(7)).gameObject;
        }

        static string Boosters()
        {
            return string.Join(" ", new[] { PropType.HAMMER, PropType.CROSS, PropType.COLORFUL }.Select(p => PlayerPrefs.GetInt(p + "count")));
        }

        [Fact]
        public void GroupsLockAboveProgressOpenLevelsAndGoBack()
        {
            using Game game = Launch(InitScript.FIRST_LAUNCH, 1, InitScript.CURRENT_LEVEL, 50);
            string screen = game.Run("wait 2", "click " + UI + "HomePage/Button-play", "wait 1", "show");
            Assert.Contains("page LevelPage", screen);
            foreach (string g in new[] { "Group1/Level: 1-48\n", "Group2/Level: 49-96\n", "Group3/Level: 97-144 [group_lock]", "Group4/Level: 145-192 [group_lock]" })
            {
                Assert.Contains(Groups + g, screen);
            }
            screen = game.Run("click " + Groups + "Group3/Level", "wait 1", "show");
            Assert.Contains("page LevelPage", screen);
            screen = game.Run("click " + Groups + "Group2/Level", "wait 1", "show");
            Assert.Contains("page GameLevelPage", screen);
            Assert.Contains(Levels + "LevelPage1/level_1: 49\n", screen);
            screen = game.Run("click " + UI + "GameLevelPage/Button-back", "wait 1", "click " + UI + "LevelPage/Button-back", "wait 1", "show");
            Assert.StartsWith("page HomePage", screen);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void LevelsShowNumberLockStarsCoinsAndSwipePages()
        {
            using Game game = Launch(InitScript.FIRST_LAUNCH, 1, InitScript.CURRENT_LEVEL, 3, InitScript.COINS, 77, InitScript.STAR_COUNT + 1, 2, InitScript.STAR_COUNT + 2, 3);
            string screen = game.Run("wait 2", "click " + UI + "HomePage/Button-play", "wait 1", "click " + Groups + "Group1/Level", "wait 1", "show");
            Assert.Equal(48, Regex.Matches(screen, "/LevelPage\\d/level_\\d+: \\d+").Count);
            Assert.Contains(Levels + "LevelPage1/level_1: 1 [star star]\n", screen);
            Assert.Contains(Levels + "LevelPage1/level_2: 2 [star star star]\n", screen);
            Assert.Contains(Levels + "LevelPage1/level_3: 3\n", screen);
            Assert.Contains(Levels + "LevelPage1/level_4: 4 [level_lock] (disabled)", screen);
            Assert.Contains(Levels + "LevelPage3/level_16: 48 [level_lock] (disabled)", screen);
            Assert.Contains(UI + "GameLevelPage/Button-coins: 77", screen);
            screen = game.Run("click " + Levels + "LevelPage1/level_4", "wait 1", "show");
            Assert.StartsWith("page GameLevelPage", screen);
            RectTransform content = (RectTransform)Obj(Levels.TrimEnd('/')).transform;
            game.Run("drag 600 640 300 640", "wait 1");
            Assert.Equal(-720, content.anchoredPosition.x, 1);
            game.Run("drag 600 640 300 640", "wait 1");
            Assert.Equal(-1440, content.anchoredPosition.x, 1);
            game.Run("drag 100 640 400 640", "wait 1");
            Assert.Equal(-720, content.anchoredPosition.x, 1);
            screen = game.Run("click " + UI + "GameLevelPage/Button-back", "wait 1", "show");
            Assert.StartsWith("page LevelPage", screen);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void GiftPageGivesBoosterOnlyWhenSdkOffersOneThenPlayStartsLevel()
        {
            using Game game = new Game();
            PlayerPrefs.SetInt(InitScript.CURRENT_LEVEL, 2);
            string screen = game.Run("wait 2", "click " + UI + "HomePage/Button-play", "wait 1", "click " + Groups + "Group1/Level", "wait 1",
                "click " + Levels + "LevelPage1/level_2", "wait 1", "show");
            Assert.StartsWith("page GiftPage\n  text Frame/LevelText: 1-2\n", screen);
            screen = game.Run("click " + UI + "GiftPage/Frame/Button-Get", "wait 1", "show");
            Assert.Null(LevelManager.Instance.GiftData);
            Assert.Contains("GiftPage/Frame/Button-Get", screen);
            Assert.False(Obj(UI + "GiftPage/Frame/Prop").activeSelf);
            Assert.Equal("3 3 3", Boosters());
            MethodInfo sdk = typeof(SDKManager).GetMethod("OnSDKMessage", BindingFlags.NonPublic | BindingFlags.Instance);
            SDKManager manager = GameObject.Find("GameManager").GetComponent<SDKManager>();
            try
            {
                sdk.Invoke(manager, new object[] { "{\"ID\":27,\"intValue\":1}" });
                screen = game.Run("click " + UI + "GiftPage/Frame/Button-Get", "wait 1", "show");
            }
            finally
            {
                sdk.Invoke(manager, new object[] { "{\"ID\":27,\"intValue\":0}" });
            }
            Assert.Contains(LevelManager.Instance.GiftData.id, new[] { 1, 2, 7, 8 });
            Assert.True(Obj(UI + "GiftPage/Frame/Prop").activeSelf);
            Assert.Equal("3 3 3", Boosters());
            screen = game.Run("click " + UI + "GiftPage/Frame/Button-Play", "wait 1.3", "show");
            Assert.StartsWith("page GamePlayPage\n  text ScoreBoard/LevelNum: 1-2\n", screen);
            Assert.Matches("MoveText: [1-9]\\d*\n  text ScoreBoard/ScoreText: 0\n  text ScoreBoard/Collect/target1/Text: \\d+", screen);
            Assert.Contains("page TargetPage", screen);
            Assert.DoesNotContain("page GiftPage", screen);
            screen = game.Run("wait 5", "show");
            Assert.DoesNotContain("page TargetPage", screen);
            Assert.True(Regex.Matches(screen, "sprite fruit_").Count >= 20);
            Assert.Equal(0, game.Errors);
        }
    }
}
