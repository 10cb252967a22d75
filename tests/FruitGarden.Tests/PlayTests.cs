/*
 * Plays levels through the Game harness and checks moves, matches, special items, hints,
 * reshuffles, winning and losing. Play(n) opens level n. Paint and Put then overwrite the board;
 * the tests call Put as (row, column, item id, colour). Swap, Tap, drag commands and Until drive
 * moves until the board settles. Results are read back through Sq, the HUD text, LM.gameData and
 * InitScript. Boards are usually repainted with Calm first, so the only lines and moves are the
 * ones a test places. The ids used are 0 for fruit, 1 and 2 for stripes, 3 for obstacles, 7 for
 * bombs and 8 for colour balls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using static FruitGarden.Tests.Game;

namespace FruitGarden.Tests
{
    /// <summary>
    /// 开局、交换消除、提示与洗牌、过关、失败
    /// </summary>
    public class PlayTests
    {
        /// <summary>颜色 0、3、4 斜着排：没有三连也没有可交换的，测试放的 1、2 色自成一组</summary>
        static int Calm(int r, int c) => new[] { 0, 3, 4 }[(r + c) % 3];

        [Fact]
        public void LevelStart()
        {
            using Game game = Play(1);
            LevelData file = JsonConvert.DeserializeObject<LevelData>(Resources.Load<TextAsset>("Levels/1").text);
            //过关至少得 60 × 步数分：一星高过它，过关页就没有按钮
            for (int level = 1; level <= InitScript.MaxLevel; level++)
            {
                LevelData each = JsonConvert.DeserializeObject<LevelData>(Resources.Load<TextAsset>("Levels/" + level).text);
                Assert.InRange(each.star1, 0, 60 * each.moves);
            }
            string screen = game.Run("show");
            Assert.All(LM.GetAllSquares(), s => Assert.Contains($"sprite fruit_{file.middleItems[s.row * 7 + s.col].color} {Pos(s.row, s.col)}", screen));
            // The guide page is up at the start of level 1.
            Assert.Contains("page GuidePage", screen);
            Item held = Sq(0, 2).MiddleItem, fall = Sq(3, 1).MiddleItem;
            // The item tapped at (0,2) must still be there after a second.
            game.Run(Tap(0, 2), Tap(0, 3), "wait 1");
            Assert.Same(held, Sq(0, 2).MiddleItem);
            // The guided swap closes the guide and spends one of 20 moves. A match here must drop
            // the fruit at (3,1) one row down to (4,1), and refill every square.
            game.Swap(3, 3, 4, 3);
            Assert.DoesNotContain("page GuidePage", game.Run("show"));
            Assert.Equal("19", game.Hud("MoveText"));
            Assert.Same(fall, Sq(4, 1).MiddleItem);
            Assert.All(LM.GetAllSquares(), s => Assert.NotNull(s.MiddleItem));
            // GenRandomMatchItem must return a new instance, not the prefab asset itself.
            Assert.NotSame(Resources.Load<GameObject>("Prefabs/Items/MatchItem"), ItemFactory.Instance.GenRandomMatchItem().gameObject);
            Assert.Equal(0, game.Errors);
        }

        /// <summary>关卡数据里路为 null、生长格有空项：照样开局、补满、能走</summary>
        [Fact]
        public void LevelWithoutRoadsAndAnEmptyGeneratorEntryPlays()
        {
            using Game game = new Game().Start(2, change: data =>
            {
                // The change callback edits the level data before the level starts. Here it tests
                // a null road list and a null generator entry.
                data.roadList = null;
                data.genSquareList = new List<GenSquareData> { null };
            });
            game.Swap(FindMove());
            // Level 2 starts with 22 moves, so one swap leaves 21.
            Assert.Equal("21", game.Hud("MoveText"));
            Assert.All(LM.GetAllSquares(), s => Assert.NotNull(s.MiddleItem));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void SwapAndMatch()
        {
            using Game game = Play(2);
            // Level 2 must start with no ready-made line.
            Assert.False(HasLine());
            Paint(Calm);
            // Colour-1 fruit sits at (7,0), (7,1) and (6,2). Swapping (6,2) down into (7,2) lines
            // up row 7, columns 0 to 2.
            Item[] line = { Put(7, 0, 0, 1), Put(7, 1, 0, 1), Put(6, 2, 0, 1) };
            Item under = Sq(7, 2).MiddleItem;
            game.Swap(6, 2, 7, 2);
            // Matched items are destroyed; Unity's overloaded == makes a destroyed object compare
            // equal to null.
            Assert.All(line, i => Assert.True(i == null));
            // The fruit from (7,2) goes up to (6,2) in the swap, then falls back to (7,2) once the
            // line below it clears.
            Assert.Same(under, Sq(7, 2).MiddleItem);
            string screen = game.Run("wait 1", "show");
            Assert.Contains("MoveText: 21\n", screen);
            Assert.True(LM.gameData.totalScore > 0);
            Assert.Contains("ScoreText: " + LM.gameData.totalScore + "\n", screen);
            Assert.Contains("target1/Text: " + LM.gameData.targetCount[0] + "\n", screen);
            // The target counter must stay within 0 to 12 after the match.
            Assert.InRange(LM.gameData.targetCount[0], 0, 12);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void SwapWithoutALineSwapsBack()
        {
            using Game game = Play(2);
            Paint(Calm);
            // The same line is set up, but the swap is made elsewhere, at (0,0) and (0,1), where
            // Calm leaves no line.
            Put(7, 0, 0, 1); Put(7, 1, 0, 1); Put(6, 2, 0, 1);
            Item a = Sq(0, 0).MiddleItem, b = Sq(0, 1).MiddleItem;
            game.Swap(0, 0, 0, 1);
            Assert.Same(a, Sq(0, 0).MiddleItem);
            Assert.Same(b, Sq(0, 1).MiddleItem);
            // Both items must return to their squares and positions, with no move spent (22) and
            // no score.
            Assert.Equal(Sq(0, 0).transform.position, a.transform.position);
            Assert.Equal("22", game.Hud("MoveText"));
            Assert.Equal(0, LM.gameData.totalScore);
        }

        [Fact]
        public void DragSwapsAndFourInARowMakesAStripe()
        {
            using Game game = Play(2);
            Paint(Calm);
            // Four colour-2 fruits sit in row 7 with a gap at (7,2). Dragging (6,2) into the gap
            // makes four in a row, which must leave a stripe (id 2) at (7,2).
            Put(7, 0, 0, 2); Put(7, 1, 0, 2); Put(7, 3, 0, 2); Put(6, 2, 0, 2);
            game.Run("drag " + At(6, 2) + " " + At(7, 2), "wait 0.5");
            game.Settle();
            Assert.Equal(2, Sq(7, 2).MiddleItem.baseData.id);
            Assert.Equal("21", game.Hud("MoveText"));
        }

        [Fact]
        public void LShapeMakesABombAndFiveMakeAColourBall()
        {
            using Game game = Play(2);
            Paint(Calm);
            // Row 7 columns 0 to 3 plus column 2 rows 5 to 7 meet at (7,2), forming an L. That
            // shape must leave a bomb (id 7).
            Put(7, 0, 0, 1); Put(7, 1, 0, 1); Put(6, 2, 0, 1); Put(5, 2, 0, 1); Put(7, 3, 0, 1);
            game.Swap(7, 3, 7, 2);
            Assert.Equal(7, Sq(7, 2).MiddleItem.baseData.id);
            Paint(Calm);
            // Row 7 columns 0, 1, 3 and 4 with (6,2) dropped into the gap make five in a row. That
            // must leave a colour ball (id 8).
            Put(7, 0, 0, 1); Put(7, 1, 0, 1); Put(7, 3, 0, 1); Put(7, 4, 0, 1); Put(6, 2, 0, 1);
            game.Swap(6, 2, 7, 2);
            Assert.Equal(8, Sq(7, 2).MiddleItem.baseData.id);
            Assert.Contains("sprite colorful " + Pos(7, 2) + "\n", game.Run("show"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void SpecialsCombine()
        {
            using Game game = Play(2);
            Paint(Calm);
            Put(3, 3, 1, 0);
            Put(3, 4, 2, 3);
            // Two stripes swapped together must clear all of row 3 and column 3, while the corner
            // (0,0) survives.
            List<Item> cross = LM.GetAllSquares().Where(s => s.row == 3 || s.col == 3).Select(s => (Item)s.MiddleItem).ToList();
            Item far = Sq(0, 0).MiddleItem;
            game.Swap(3, 3, 3, 4);
            Assert.All(cross, i => Assert.True(i == null));
            Assert.False(far == null);

            Paint(Calm);
            Put(3, 3, 8, 0);
            // A colour ball swapped with colour-1 fruit must remove every colour-1 fruit on the
            // board. (0,7) has Calm colour 3, so it stays.
            Item[] ones = { Put(3, 4, 0, 1), Put(0, 0, 0, 1), Put(6, 6, 0, 1), Put(7, 1, 0, 1) };
            far = Sq(0, 7).MiddleItem;
            game.Swap(3, 3, 3, 4);
            Assert.All(ones, i => Assert.True(i == null));
            Assert.False(far == null);

            Paint(Calm);
            Put(3, 3, 7, 0);
            Put(3, 4, 7, 3);
            // Two bombs swapped together must clear the 5 × 5 block around (3,3).
            List<Item> sudoku = LM.GetAllSquares().Where(s => Math.Abs(s.row - 3) <= 2 && Math.Abs(s.col - 3) <= 2).Select(s => (Item)s.MiddleItem).ToList();
            Vector3 cam = Camera.main.transform.position;
            bool shook = false;
            game.Run(Tap(3, 3), Tap(3, 4));
            // The |= latches the moment the camera moves, so the wait ends only after a shake and
            // a return to PLAYING. The camera must then be back where it started.
            game.Until(() => (shook |= Camera.main.transform.position != cam) && LM.GameState == GameState.PLAYING);
            Assert.Equal(cam, Camera.main.transform.position);
            Assert.All(sudoku, i => Assert.True(i == null));

            //没有回调的彩球飞行也要放开棋盘
            EffectManager.Instance.PlayColorfulEffect(Sq(0, 0), new List<Square> { Sq(7, 7) });
            // After the callback-free effect, an ordinary match must still go through with no
            // errors.
            Paint(Calm);
            Put(7, 0, 0, 1); Put(7, 1, 0, 1); Put(6, 2, 0, 1);
            game.Swap(6, 2, 7, 2);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void CascadesPopComboWordsAndScoreLightsStars()
        {
            using Game game = Play(2);
            Paint(Calm);
            // 行、列、颜色：交换在第3列连成1色，落下在第6行连成2色，再落下在第2列连成1色
            int[] stairs = { 5, 3, 1, 6, 3, 1, 7, 4, 1, 3, 3, 2, 6, 2, 2, 6, 4, 2, 4, 2, 1, 5, 2, 1, 7, 2, 1 };
            for (int i = 0; i < stairs.Length; i += 3)
            {
                Put(stairs[i], stairs[i + 1], 0, stairs[i + 2]);
            }
            // Lowering star1 to 1 means any score lights the first star.
            LM.data.star1 = 1;
            // Before the move, neither the score fill nor any star is shown.
            Assert.DoesNotMatch("FillArea|Stars/star./show", game.Run("show"));
            bool word = false;
            game.Run(Tap(7, 3), Tap(7, 4));
            // The latch records that the combo word appeared at some point during the cascade
            // before play resumed.
            game.Until(() => (word |= game.Run("show").Contains("\nimage combo_word1(Clone): combo_word1\n")) && LM.GameState == GameState.PLAYING);
            string screen = game.Run("wait 1.5", "show");
            Assert.Contains("image ScoreBoard/SliderBar/slider/FillArea: score_fill\n", screen);
            // Exactly one star lights, since only star1 was lowered.
            Assert.Single(Regex.Matches(screen, "Stars/star./show"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void TappingAFruitThatIsNoNeighbourMovesTheSelection()
        {
            using Game game = Play(2);
            string screen = game.Run(Tap(0, 0), Tap(0, 2), "wait 0.5", "show");
            // Tapping (0,2) after (0,0) moves the selection instead of swapping. (0,2) is scaled
            // to 1.1, and (0,0) goes back to its original scale.
            Assert.Matches("sprite fruit_\\d " + Pos(0, 2) + " x1\\.1", screen);
            Assert.Matches("sprite fruit_\\d " + Pos(0, 0) + "\n", screen);
            Assert.Equal(Sq(0, 0).MiddleItem.originalScale, Sq(0, 0).MiddleItem.transform.localScale);
        }

        [Fact]
        public void HintsAndReshuffle()
        {
            using Game game = Play(2);
            // (r + 2c) % 5 gives colours 0, 2, 4, 1, 3 along a row and steps by 1 down a column.
            // The test asserts that this leaves no move.
            Paint((r, c) => (r + 2 * c) % 5);
            Assert.Null(FindMove());
            game.Run(Tap(0, 0), Tap(0, 1));
            // Any tap on a board with no moves must bring up the no-more-matching notice and a
            // reshuffle.
            game.Until(() => game.Run("show").Contains("\nimage No_more_matching(Clone): No_more_matching\n"));
            game.Until(() => LM.GameState == GameState.PLAYING);
            Assert.NotNull(FindMove());
            Assert.False(HasLine());
            Func<List<MiddleItem>> wobbling = () => LM.GetAllMiddleItems().Where(i => i.transform.localScale != i.originalScale).ToList();
            game.Run("wait 1");
            // No hint may show in the first second. Later, exactly two neighbouring items must
            // wobble, and swapping them must be a real move (22 to 21).
            Assert.Empty(wobbling());
            game.Until(() => wobbling().Count == 2);
            Square a = wobbling()[0].square, b = wobbling()[1].square;
            Assert.True(LM.IsNeighbor(a, b));
            game.Swap(a.row, a.col, b.row, b.col);
            Assert.Equal("21", game.Hud("MoveText"));
            Assert.Equal(0, game.Errors);
        }

        /// <summary>只有六个水果、每色两个：光洗牌凑不出，要换颜色</summary>
        [Fact]
        public void ReshuffleRecoloursWhenNoShuffleMakesAMove()
        {
            using Game game = Play(2);
            foreach (Square s in LM.GetAllSquares())
            {
                // Rows 0 to 1, columns 0 to 2 hold six fruits with colours (row × 3 + col) / 2,
                // that is 0, 0, 1, 1, 2, 2. Every other square gets an obstacle.
                Put(s.row, s.col, s.row < 2 && s.col < 3 ? 0 : 3, (s.row * 3 + s.col) / 2);
            }
            // The reshuffle must leave a playable move without creating a ready-made line.
            AI.Instance.OnFindNewMatch();
            Assert.NotNull(FindMove());
            Assert.False(HasLine());
        }

        /// <summary>两个彩球交换，把涂成目标两色的棋盘全部消掉，等到过关界面</summary>
        static void WinLevel(Game game, Func<bool> seen = null)
        {
            // The board is painted in a checkerboard of the two target colours. Two colour balls
            // swapped at (3,3) and (3,4) then clear it.
            int[] colors = LM.data.targetList.Select(t => t.itemData.color).ToArray();
            Paint((r, c) => colors[(r + c) % 2]);
            Put(3, 3, 8, 0);
            Put(3, 4, 8, 0);
            game.Run(Tap(3, 3), Tap(3, 4));
            bool happened = false;
            // happened latches the seen condition, so it only has to hold at some moment before
            // the win page's close button shows. With no condition, it is true at once.
            game.Until(() => (happened |= seen == null || seen()) && game.Run("show").Contains("GameWinPage/Frame/Button-close"));
        }

        [Fact]
        public void Win()
        {
            using Game game = Play(2);
            // 剩下的21步变成条纹
            WinLevel(game, () => LM.gameData.remainStep == 0 && LM.GetAllMiddleItems().Count(i => i.baseData.id == 1 || i.baseData.id == 2) >= 21);
            // The win page must show the final score and one to three stars, matching the level's
            // star count.
            string screen = game.Run("show");
            Assert.Contains("text Frame/ScoreText: " + LM.gameData.totalScore + "\n", screen);
            int stars = Regex.Matches(screen, "Frame/Stars/Star./show").Count;
            Assert.InRange(stars, 1, 3);
            Assert.Equal(stars, LM.GetCurrentStarCount());
            // Winning level 2 moves progress to level 3 and stores the stars and a positive score
            // for level 2.
            Assert.Equal(new[] { 3, stars }, new[] { InitScript.GetCurrentLevel(), InitScript.GetStarCount(2) });
            Assert.True(InitScript.GetScore(2) > 0);
            screen = game.Run("click " + UI + "GameWinPage/Frame/Button-close", "wait 1", "show");
            Assert.StartsWith("page GameLevelPage", screen);
            // The grid must now show level 2's stars and open level 3, while level 4 stays locked.
            Assert.Contains(Level(2) + ": 2 [" + string.Join(" ", Enumerable.Repeat("star", stars)) + "]\n", screen);
            Assert.Contains(Level(3) + ": 3\n", screen);
            Assert.Contains(Level(4) + ": 4 [level_lock] (disabled)", screen);
            Assert.Equal(0, game.Errors);
        }

        /// <summary>过关收尾时只剩障碍和彩球：彩球自己炸掉，照样过关</summary>
        [Fact]
        public void WinWithOnlyAColourBallAndObstaclesLeft()
        {
            using Game game = Play(2);
            foreach (Square s in LM.GetAllSquares())
            {
                // Every square becomes an obstacle before the two lines are placed.
                Put(s.row, s.col, 3, 0);
            }
            Put(7, 0, 0, 1); Put(7, 1, 0, 1); Put(6, 2, 0, 1);
            // Swapping (6,2) and (7,2) completes a colour-1 line in row 7 and a colour-2 line in
            // row 6 at once. With both targets set to 3, that one swap wins.
            Put(6, 0, 0, 2); Put(6, 1, 0, 2); Put(7, 2, 0, 2);
            Item ball = Put(0, 0, 8, 0);
            LM.gameData.targetCount = new List<int> { 3, 3 };
            LM.data.star1 = 1;
            game.Run(Tap(6, 2), Tap(7, 2));
            game.Until(() => game.Run("show").Contains("GameWinPage/Frame/Button-close"));
            // The colour ball left at (0,0) must be used up during the finish.
            Assert.True(ball == null);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void RateLevelShowsTheRatePageOnceOverTheWinPage()
        {
            using Game game = Play(21);
            WinLevel(game);
            // On level 21 the rate page must appear over the win page. Closing it records
            // SHOW_RATE for level 21 and leaves progress at 22.
            Assert.Matches("page GameWinPage(.|\n)*page GradePage", game.Run("show"));
            Assert.DoesNotContain("page GradePage", game.Run("click " + UI + "GradePage/Frame/Button-Free", "wait 1", "show"));
            Assert.Equal(new[] { 1, 22 }, new[] { PlayerPrefs.GetInt(InitScript.SHOW_RATE + 21), InitScript.GetCurrentLevel() });
            Assert.Contains("text Frame/LevelText: 1-21\n", game.Run("click " + UI + "GameWinPage/Frame/Button-retry", "wait 1", "show"));
            // On retry, the gift page is closed first, and the board is settled before the second
            // win. That win must not show the rate page again.
            game.Run("click " + UI + "GiftPage/Frame/Button-Close");
            game.Settle();
            WinLevel(game);
            Assert.DoesNotContain("GradePage", game.Run("show"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void NextAfterTheLastLevelGoesHome()
        {
            using Game game = Play(21);
            WinLevel(game);
            // After winning level 21, the rate page is closed and Next pressed. That must lead
            // home with no game page and no board sprites left.
            string screen = game.Run("click " + UI + "GradePage/Frame/Button-Free", "click " + UI + "GameWinPage/Frame/Button-next", "wait 1", "show");
            Assert.StartsWith("page HomePage", screen);
            Assert.DoesNotMatch("GamePlayPage|GradePage|sprite ", screen);
            Assert.StartsWith("page LevelPage", game.Run("click " + UI + "HomePage/Button-play", "wait 1", "show"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void Lose()
        {
            using Game game = Play(2);
            // One move left, so the next real swap ends the level.
            LM.gameData.remainStep = 1;
            game.Swap(FindMove());
            string screen = game.Run("wait 1", "show");
            Assert.Contains("page GameFailedPage\n", screen);
            // Without game.Sdk(26, 1), the failed page shows instead of the free-moves page, with
            // at least one target unfinished.
            Assert.DoesNotContain("GameFreePage", screen);
            Assert.Contains(LM.gameData.targetCount, n => n > 0);
            Assert.Contains("text Frame/LevelText: 1-2\n", game.Run("click " + UI + "GameFailedPage/Frame/Button-retry", "wait 1", "show"));
            game.Run("click " + UI + "GiftPage/Frame/Button-Close");
            game.Settle();
            // Retry must restart level 2 with its full 22 moves.
            Assert.Equal("22", game.Hud("MoveText"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void LoseWithAVideoOffersFiveMoreMovesElseFailsAndGoesBack()
        {
            using Game game = Play(2);
            // After game.Sdk(26, 1), running out of moves offers the free-moves page instead of
            // failing.
            game.Sdk(26, 1);
            LM.gameData.remainStep = 1;
            game.Swap(FindMove());
            string screen = game.Run("wait 1", "show");
            Assert.Contains("page GameFreePage\n", screen);
            Assert.DoesNotContain("GameFailedPage", screen);
            game.Run("click " + UI + "GameFreePage/Frame/Button-Free", "wait 1");
            // Taking the offer must give 5 moves and resume play.
            Assert.Equal("5", game.Hud("MoveText"));
            Assert.Equal(GameState.PLAYING, LM.GameState);
            LM.gameData.remainStep = 1;
            game.Swap(FindMove());
            // The second time moves run out, closing the offer leads to the failed page, whose
            // back button returns to the level grid.
            game.Run("wait 1", "click " + UI + "GameFreePage/Frame/Button-close", "wait 1");
            Assert.StartsWith("page GameLevelPage", game.Run("click " + UI + "GameFailedPage/Frame/Button-back", "wait 1", "show"));
            Assert.Equal(0, game.Errors);
        }
    }
}
