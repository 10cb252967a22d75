/*
 * Drives the menu screens through the Game harness and checks the results. The harness runs
 * scripted commands ("wait", "click", "drag", "key", "show") and returns a text dump of the
 * screen. The tests check that dump and the progress stored through PlayerPrefs and InitScript.
 * Each test builds its own Game in a using block, and most end by requiring zero harness errors.
 * Progress such as current level, coins and stars is seeded by writing PlayerPrefs keys before the
 * first command runs, so the pages opened afterwards show those values.
 */
using System.Linq;
using System.Text.RegularExpressions;
using LuaFramework;
using UnityEngine;
using Xunit;
using static FruitGarden.Tests.Game;

namespace FruitGarden.Tests
{
    /// <summary>
    /// 启动、关卡组、关卡、礼包、返回键
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void Launch()
        {
            using Game game = new Game();
            // After two seconds of start-up, the dump must list HomePage as its first page.
            Assert.StartsWith("page HomePage", game.Run("wait 2", "show"));
            // A fresh profile must be at level 1, with 0 stars and 0 score on level 1, the
            // configured coin count, and each of the three props at its configured count. The -1
            // default makes an unset prop key fail the comparison instead of reading as zero.
            Assert.Equal(new[] { 1, 0, 0, AppConst.CoinCount, AppConst.Prop1Count, AppConst.Prop2Count, AppConst.Prop3Count },
                new[] { InitScript.GetCurrentLevel(), InitScript.GetStarCount(1), InitScript.GetScore(1), InitScript.GetCoinsCount() }.Concat(new[] { PropType.HAMMER, PropType.CROSS, PropType.COLORFUL }.Select(p => PlayerPrefs.GetInt(p + "count", -1))));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void LaterLaunchKeepsWhatWasSaved()
        {
            using Game first = new Game();
            // The level is written while the first game is live, and first.Prefs is handed to the
            // second Game. Both the static CurrentLevel and GetCurrentLevel must then report 7.
            PlayerPrefs.SetInt(InitScript.CURRENT_LEVEL, 7);
            using Game second = new Game(first.Prefs);
            Assert.Equal(new[] { 7, 7 }, new[] { InitScript.CurrentLevel, InitScript.GetCurrentLevel() });
        }

        [Fact]
        public void LevelGroups()
        {
            using Game game = new Game();
            // Level 50 falls in group 2, so groups 1 and 2 must be open while groups 3 and 4 carry
            // group_lock.
            PlayerPrefs.SetInt(InitScript.CURRENT_LEVEL, 50);
            string screen = game.Run("wait 1", "click " + UI + "HomePage/Button-play", "wait 1", "show");
            // Each group spans 48 levels: group n covers 48n-47 to 48n, for example group 3 covers
            // 97-144.
            foreach (string group in new[] { "Group1/Level: 1-48\n", "Group2/Level: 49-96\n", "Group3/Level: 97-144 [group_lock]", "Group4/Level: 145-192 [group_lock]" })
            {
                Assert.Contains(Groups + group, screen);
            }
            // Clicking the locked Group3 must leave LevelPage in front instead of opening a group.
            Assert.StartsWith("page LevelPage", game.Run("click " + Groups + "Group3/Level", "wait 1", "show"));
            screen = game.Run("click " + Groups + "Group2/Level", "wait 1", "show");
            // Group 2's first level button must show 49, its first level number.
            Assert.Contains(Level(1) + ": 49\n", screen);
            // Two back presses, from the level grid and then from the group list, lead home.
            Assert.StartsWith("page HomePage", game.Run("click " + UI + "GameLevelPage/Button-back", "wait 1", "click " + UI + "LevelPage/Button-back", "wait 1", "show"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void Levels()
        {
            using Game game = new Game();
            PlayerPrefs.SetInt(InitScript.CURRENT_LEVEL, 3);
            PlayerPrefs.SetInt(InitScript.COINS, 77);
            // The STAR_COUNT key is suffixed with the level number, so this gives level 1 two
            // stars.
            PlayerPrefs.SetInt(InitScript.STAR_COUNT + 1, 2);
            string screen = game.Run("wait 1", "click " + UI + "HomePage/Button-play", "click " + Groups + "Group1/Level", "wait 1", "show");
            // All 48 buttons of group 1 must be listed, spread over the numbered LevelPage
            // containers.
            Assert.Equal(48, Regex.Matches(screen, "/LevelPage\\d/level_\\d+: \\d+").Count);
            // Level 1 shows its two stars. Level 3 is current, so it is open with no stars. Levels
            // 4 to 48 are past it, so they are locked and disabled.
            Assert.Contains(Level(1) + ": 1 [star star]\n", screen);
            Assert.Contains(Level(3) + ": 3\n", screen);
            Assert.Contains(Level(4) + ": 4 [level_lock] (disabled)", screen);
            Assert.Contains(Level(48) + ": 48 [level_lock] (disabled)", screen);
            Assert.Contains(UI + "GameLevelPage/Button-coins: 77", screen);
            // Clicking the disabled level 4 must not leave the grid.
            Assert.StartsWith("page GameLevelPage", game.Run("click " + Level(4), "wait 1", "show"));
            // The scroll content is the grandparent of a level button; its x position shows which
            // grid page is in view.
            RectTransform content = (RectTransform)GameObject.Find(Level(1)).transform.parent.parent;
            // A 300-pixel leftward drag must snap a whole page to -720 rather than follow the
            // finger. The rightward drag must snap back to 0. The last argument is precision in
            // decimal places.
            game.Run("drag 600 640 300 640", "wait 1");
            Assert.Equal(-720, content.anchoredPosition.x, 1);
            game.Run("drag 100 640 400 640", "wait 1");
            Assert.Equal(0, content.anchoredPosition.x, 1);
            Assert.StartsWith("page LevelPage", game.Run("click " + UI + "GameLevelPage/Button-back", "wait 1", "show"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void PreLevelGift()
        {
            using Game game = new Game();
            PlayerPrefs.SetInt(InitScript.CURRENT_LEVEL, 2);
            // Choosing level 2 opens the pre-level gift page labelled 1-2.
            Assert.Contains("text Frame/LevelText: 1-2\n", game.Run("wait 1", "click " + UI + "HomePage/Button-play", "click " + Groups + "Group1/Level", "click " + Level(2), "wait 1", "show"));
            // Before game.Sdk(27, 1) is called, pressing Get must give no gift data and show no
            // prop.
            string screen = game.Run("click " + UI + "GiftPage/Frame/Button-Get", "wait 1", "show");
            Assert.Null(LM.GiftData);
            Assert.DoesNotContain("Frame/Prop/", screen);
            game.Sdk(27, 1);
            screen = game.Run("click " + UI + "GiftPage/Frame/Button-Get", "wait 1", "show");
            int gift = LM.GiftData.id;
            // The gift must be one of the special items 1, 2, 7 or 8, which are the stripe, bomb
            // and colour-ball ids used in the play tests.
            Assert.Contains(gift, new[] { 1, 2, 7, 8 });
            Assert.Contains("image Frame/Prop/", screen);
            // After Play, the game page opens with the target page over it and the gift page gone.
            screen = game.Run("click " + UI + "GiftPage/Frame/Button-Play", "wait 1.3", "show");
            Assert.StartsWith("page GamePlayPage", screen);
            Assert.Contains("text ScoreBoard/LevelNum: 1-2\n", screen);
            Assert.Contains("page TargetPage", screen);
            Assert.DoesNotContain("page GiftPage", screen);
            // Once the target page leaves, the board must hold 63 fruit sprites, and exactly one
            // square must hold the gifted item.
            screen = game.Run("wait 5", "show");
            Assert.DoesNotContain("page TargetPage", screen);
            Assert.Equal(63, Regex.Matches(screen, "sprite fruit_").Count);
            Assert.Single(LM.GetAllSquares(), s => s.MiddleItem.baseData.id == gift);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void BackKey()
        {
            using Game game = Play(2);
            // On the game page, Escape opens the pause page and pauses the level; a second Escape
            // closes it and resumes.
            Assert.Contains("page GamePausePage", game.Run("key Escape", "wait 1", "show"));
            Assert.True(LM.IsPause());
            Assert.DoesNotContain("GamePausePage", game.Run("key Escape", "wait 1", "show"));
            Assert.False(LM.IsPause());
            // After leaving through the pause menu, each Escape steps back one page, to LevelPage
            // and then HomePage.
            game.Run("key Escape", "wait 1", "click " + UI + "GamePausePage/Frame/Buttons/Button-Menu", "wait 1");
            Assert.StartsWith("page LevelPage", game.Run("key Escape", "wait 1", "show"));
            Assert.StartsWith("page HomePage", game.Run("key Escape", "wait 1", "show"));
            Assert.Equal(0, game.Errors);
        }

        /// <summary>过关记录：星和分只升不降，进度不倒退，没有的关不记</summary>
        [Fact]
        public void LevelCompleteKeepsTheBest()
        {
            using Game game = new Game();
            // The first completion records 2 stars and 900 points and advances progress to level
            // 2. The weaker second run must not lower either value.
            InitScript.LevelComplete(new LevelCompleteData(1, 2, 900));
            InitScript.LevelComplete(new LevelCompleteData(1, 1, 400));
            Assert.Equal(new[] { 2, 900, 2 }, new[] { InitScript.GetStarCount(1), InitScript.GetScore(1), InitScript.GetCurrentLevel() });
            // A better run raises stars and score, but replaying level 1 leaves the current level
            // at 2.
            InitScript.LevelComplete(new LevelCompleteData(1, 3, 1000));
            Assert.Equal(new[] { 3, 1000, 2 }, new[] { InitScript.GetStarCount(1), InitScript.GetScore(1), InitScript.GetCurrentLevel() });
            InitScript.LevelComplete(new LevelCompleteData(InitScript.MaxLevel + 1, 3, 1000));
            // A level past MaxLevel is not recorded, so its star count reads -1.
            Assert.Equal(-1, InitScript.GetStarCount(InitScript.MaxLevel + 1));
        }
    }
}
