using System;
using System.Collections.Generic;
using System.Linq;
using LuaFramework;
using Newtonsoft.Json;
using PribeZa.UI;
using UnityEngine;
using Xunit;

namespace FruitGarden.Tests
{
    /// <summary>
    /// Jobs 5, 6, 8, 11, 12: a level starts, swaps match, hints and reshuffle, win and lose, played through the host's taps.
    /// </summary>
    public class PlayTests
    {
        const string UI = "UIRoot/Canvas/NormalRoot/";

        static LevelManager LM => LevelManager.Instance;

        static Square Sq(int r, int c) => LM.GetSquare(r, c);

        static Game Play(int level, int seed = 5)
        {
            Game game = new Game();
            game.Run("wait 1");
            UnityEngine.Random.InitState(seed);
            AppFacade.Instance.SendMessageCommand("StartGame", level);
            game.Run("wait 1", "click " + UI + "GiftPage/Frame/Button-Close");
            Settle(game);
            return game;
        }

        static void Settle(Game game) => Until(game, () => LM.GameState == GameState.PLAYING);

        static void Until(Game game, Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                game.Run("wait 0.25");
            }
            Assert.True(done());
        }

        static string At(int r, int c)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(Sq(r, c).transform.position);
            return FormattableString.Invariant($"{p.x} {p.y}");
        }

        static string Tap(int r, int c) => "tap " + At(r, c);

        static void Swap(Game game, int r1, int c1, int r2, int c2)
        {
            game.Run(Tap(r1, c1), Tap(r2, c2), "wait 0.25");
            Until(game, () => LM.GameState == GameState.PLAYING || LM.GameState == GameState.OVER);
        }

        /// <summary>Plays a line of three plain fruits of colour 0 (not a target of level 2) on a painted board.</summary>
        static void Move(Game game)
        {
            Settle(game);
            Paint(Base);
            Put(7, 0, 0, 0); Put(7, 1, 0, 0); Put(7, 2, 0, 3); Put(6, 2, 0, 0);
            Swap(game, 6, 2, 7, 2);
        }

        static Item Put(int r, int c, int id, int color)
        {
            Item item = ItemFactory.Instance.CreateItem(new BaseItemData(id, color));
            Sq(r, c).AddItem(item);
            return item;
        }

        /// <summary>Fills the board with plain fruits of these colours (a stone where the colour is -1).</summary>
        static void Paint(Func<int, int, int> color)
        {
            foreach (Square s in LM.GetAllSquares())
            {
                int k = color(s.row, s.col);
                Put(s.row, s.col, k < 0 ? 3 : 0, Math.Max(k, 0));
            }
        }

        /// <summary>Colours 0, 3, 4 on diagonals: no line, no move, and the colours 1 and 2 that tests place stand alone.</summary>
        static int Base(int r, int c) => new[] { 0, 3, 4 }[(r + c) % 3];

        /// <summary>Five colours in a pattern that holds no line and no move.</summary>
        static int NoMove(int r, int c) => (r + 2 * c) % 5;

        /// <summary>Stones but for six fruits, two of each colour: no shuffle alone can make a move.</summary>
        static int Few(int r, int c) => r < 2 && c < 3 ? (r * 3 + c) / 2 : -1;

        static int Stars(string path) => Enumerable.Range(1, 3).Count(i => GameObject.Find("UIRoot").transform.Find("Canvas/NormalRoot/" + path + i + "/show").gameObject.activeInHierarchy);

        static string Hud(string screen, string name) => screen.Split('\n').First(l => l.Contains("ScoreBoard/" + name + ":")).Split(": ")[1];

        static int Color(int r, int c) => Sq(r, c)?.MiddleItem is MatchItem m && m.kinds == 0 && !m.destroying ? m.color : -1000 - r * 100 - c;

        /// <summary>A line of three through (r, c) when the colours at a and b are swapped.</summary>
        static bool Line(int r, int c, (int, int) a, (int, int) b)
        {
            Func<int, int, int> at = (y, x) => (y, x) == a ? Color(b.Item1, b.Item2) : (y, x) == b ? Color(a.Item1, a.Item2) : Color(y, x);
            return new[] { (0, 1), (1, 0) }.Any(d => Enumerable.Range(-2, 3).Any(k => Enumerable.Range(k, 3).All(i => at(r + d.Item1 * i, c + d.Item2 * i) == at(r, c))));
        }

        static bool HasMove() => LM.GetAllSquares().Any(s => new[] { (s.row, s.col + 1), (s.row + 1, s.col) }.Any(n => Sq(n.Item1, n.Item2) != null
            && (Line(s.row, s.col, (s.row, s.col), n) || Line(n.Item1, n.Item2, (s.row, s.col), n))));

        static bool HasLine() => LM.GetAllSquares().Any(s => Line(s.row, s.col, (0, 0), (0, 0)));

        [Fact]
        public void LevelStartsFromFileGuideAllowsOnlyItsMoveAndPiecesFall()
        {
            using (Game game = Play(1))
            {
                LevelData file = JsonConvert.DeserializeObject<LevelData>(Resources.Load<TextAsset>("Levels/1").text);
                string screen = game.Run("show");
                foreach (Square s in LM.GetAllSquares())
                {
                    Vector3 p = Camera.main.WorldToScreenPoint(s.transform.position);
                    Assert.Contains($"sprite fruit_{file.middleItems[s.row * 7 + s.col].color} {Math.Round(p.x)},{Math.Round(p.y)}\n", screen);
                }
                Assert.Equal(49, LM.GetAllSquares().Count);
                Assert.Contains("page GuidePage", screen);
                Item held = Sq(0, 2).MiddleItem;
                game.Run(Tap(0, 2), Tap(0, 3), "wait 1");
                Assert.Same(held, Sq(0, 2).MiddleItem);
                Item fall = Sq(3, 1).MiddleItem;
                Swap(game, 3, 3, 4, 3);
                screen = game.Run("show");
                Assert.DoesNotContain("page GuidePage", screen);
                Assert.Equal("19", Hud(screen, "MoveText"));
                Assert.Same(fall, Sq(4, 1).MiddleItem);
                Assert.All(LM.GetAllSquares(), s => Assert.True(s.Interactable && s.MiddleItem != null));
                Assert.Equal(0, game.Errors);
            }
            for (int seed = 1; seed <= 3; seed++)
            {
                using Game game = Play(2, seed);
                Assert.Equal("0", Hud(game.Run("show"), "ScoreText"));
                Assert.False(HasLine());
            }
        }

        [Fact]
        public void SwapsMatchScoreCountTargetsAndTakeMovesOrSwapBack()
        {
            using Game game = Play(2);
            Paint(Base);
            Item[] line = { Put(7, 0, 0, 1), Put(7, 1, 0, 1), Put(6, 2, 0, 1) };
            Item under = Sq(7, 2).MiddleItem;
            game.Run("wait 0.1");
            Assert.False(HasLine());
            Swap(game, 6, 2, 7, 2);
            Assert.All(line, i => Assert.True(i == null));
            Assert.Same(under, Sq(7, 2).MiddleItem);
            Assert.All(LM.GetAllSquares(), s => Assert.NotNull(s.MiddleItem));
            string screen = game.Run("wait 1", "show");
            Assert.Equal("21", Hud(screen, "MoveText"));
            Assert.True(LM.gameData.totalScore > 0);
            Assert.Equal(LM.gameData.totalScore.ToString(), Hud(screen, "ScoreText"));
            Assert.Equal(LM.gameData.targetCount[0].ToString(), Hud(screen, "Collect/target1/Text"));
            Assert.True(LM.gameData.targetCount[0] <= 12);

            Settle(game);
            Paint(Base);
            int score = LM.gameData.totalScore;
            Item a = Sq(0, 0).MiddleItem, b = Sq(0, 1).MiddleItem;
            game.Run(Tap(0, 0), Tap(0, 1), "wait 0.25");
            Until(game, () => LM.GameState != GameState.SWITCHING && LM.GameState != GameState.RESWITCHING);
            Assert.Same(a, Sq(0, 0).MiddleItem);
            Assert.Same(b, Sq(0, 1).MiddleItem);
            Assert.Equal(a.transform.position, Sq(0, 0).transform.position);
            Assert.Equal("21", Hud(game.Run("show"), "MoveText"));
            Assert.Equal(score, LM.gameData.totalScore);

            Settle(game);
            Paint(Base);
            Put(7, 0, 0, 2); Put(7, 1, 0, 2); Put(7, 3, 0, 2); Put(6, 2, 0, 2);
            game.Run("drag " + At(6, 2) + " " + At(7, 2), "wait 0.25");
            Settle(game);
            Assert.Equal(2, Sq(7, 2).MiddleItem.baseData.id);
            Assert.Equal("20", Hud(game.Run("show"), "MoveText"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void SpecialsFormAndCombineAsTheRulesSay()
        {
            using Game game = Play(2);
            foreach ((int id, int[] cells) in new[] { (7, new[] { 7, 0, 7, 1, 6, 2, 5, 2, 7, 3 }), (8, new[] { 7, 0, 7, 1, 7, 3, 7, 4, 6, 2 }) })
            {
                Paint(Base);
                for (int i = 0; i < cells.Length; i += 2)
                {
                    Put(cells[i], cells[i + 1], 0, 1);
                }
                Swap(game, cells[8], cells[9], 7, 2);
                Assert.Equal(id, Sq(7, 2).MiddleItem.baseData.id);
            }

            Paint(Base);
            Put(3, 3, 1, 0);
            Put(3, 4, 2, 3);
            List<Item> row = LM.GetAllSquares().Where(s => s.row == 3 || s.col == 3).Select(s => (Item)s.MiddleItem).ToList();
            Item far = Sq(0, 0).MiddleItem;
            Swap(game, 3, 3, 3, 4);
            Assert.All(row, i => Assert.True(i == null));
            Assert.False(far == null);

            Paint(Base);
            Put(3, 3, 8, 0);
            Item[] ones = { Put(3, 4, 0, 1), Put(0, 0, 0, 1), Put(6, 6, 0, 1), Put(7, 1, 0, 1) };
            far = Sq(0, 7).MiddleItem;
            Swap(game, 3, 3, 3, 4);
            Assert.All(ones, i => Assert.True(i == null));
            Assert.False(far == null);

            Paint(Base);
            Put(3, 3, 7, 0);
            Put(3, 4, 7, 3);
            List<Item> sudoku = LM.GetAllSquares().Where(s => Math.Abs(s.row - 3) <= 2 && Math.Abs(s.col - 3) <= 2).Select(s => (Item)s.MiddleItem).ToList();
            Vector3 cam = Camera.main.transform.position;
            game.Run(Tap(3, 3), Tap(3, 4));
            bool shook = false;
            for (int i = 0; i < 30; i++)
            {
                game.Run("wait 0.034");
                shook |= Camera.main.transform.position != cam;
            }
            Settle(game);
            Assert.True(shook);
            Assert.Equal(cam, Camera.main.transform.position);
            Assert.All(sudoku, i => Assert.True(i == null));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void CascadesPopComboWordsAndScorePassesStarsOnTheBar()
        {
            using Game game = Play(2);
            Paint(Base);
            // row, col, colour: the swap lines 1 up in column 3, its fall lines 2 up in row 6, that fall lines 1 up in column 2
            int[] stairs = { 5, 3, 1, 6, 3, 1, 7, 4, 1, 3, 3, 2, 6, 2, 2, 6, 4, 2, 4, 2, 1, 5, 2, 1, 7, 2, 1 };
            for (int i = 0; i < stairs.Length; i += 3)
            {
                Put(stairs[i], stairs[i + 1], 0, stairs[i + 2]);
            }
            LM.data.star1 = 1;
            var bar = GameObject.Find(UI + "GamePlayPage/ScoreBoard/SliderBar/slider/FillArea").GetComponent<UnityEngine.UI.Image>();
            string stars = "GamePlayPage/ScoreBoard/SliderBar/Stars/star";
            Assert.Equal(0, Stars(stars) + bar.fillAmount);
            int combo = 0;
            game.Run(Tap(7, 3), Tap(7, 4));
            Until(game, () => (combo = Math.Max(combo, LM.gameData.matchCombo)) < 0 || LM.GameState == GameState.PLAYING);
            Assert.True(combo >= 3);
            Assert.NotNull(TTUIRoot.Instance.wordRoot.Find("combo_word1(Clone)"));
            game.Run("wait 1.5");
            Assert.True(bar.fillAmount > 0);
            Assert.Equal(1, Stars(stars));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void IdleShowsAWobblingMoveAndANoMoveBoardIsReshuffled()
        {
            using Game game = Play(2);
            Paint(NoMove);
            Assert.False(HasMove());
            AI.Instance.OnCheckPossibleCombines();
            game.Run("wait 0.3");
            Assert.Equal("No_more_matching", TTUIRoot.Instance.wordRoot.GetChild(0).name.Replace("(Clone)", ""));
            Settle(game);
            Assert.True(HasMove());
            Assert.False(HasLine());
            Func<List<MiddleItem>> wobbling = () => LM.GetAllMiddleItems().Where(i => i.transform.localScale != i.originalScale).ToList();
            game.Run("wait 1");
            Assert.Empty(wobbling());
            Until(game, () => wobbling().Count == 2);
            List<MiddleItem> tips = wobbling();
            Square a = tips[0].square, b = tips[1].square;
            Assert.True(LM.IsNeighbor(a, b));
            game.Run(Tap(a.row, a.col), Tap(b.row, b.col), "wait 0.6");
            Assert.All(LM.GetAllMiddleItems().Where(i => i != null && !i.destroying), i => Assert.Equal(i.originalScale, i.transform.localScale));
            Settle(game);
            Assert.Equal("21", Hud(game.Run("show"), "MoveText"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void ReshuffleAlwaysLeavesAMoveAndNoLine()
        {
            using Game game = Play(2);
            for (int seed = 0; seed < 9; seed++)
            {
                Settle(game);
                Paint(new Func<int, int, int>[] { NoMove, Base, Few }[seed % 3]);
                UnityEngine.Random.InitState(seed);
                AI.Instance.OnFindNewMatch();
                Assert.True(HasMove());
                Assert.False(HasLine());
            }
        }

        [Fact]
        public void WinTurnsMovesIntoStripesShowsScoreAndStarsSavesAndOffersRetryNextClose()
        {
            using Game game = Play(2);
            foreach (string button in new[] { "Frame/Button-close", "Frame/Button-retry", "Button-next" })
            {
                Settle(game);
                Paint((r, c) => 1 + (r + c) % 2);
                Put(3, 3, 8, 0);
                Put(3, 4, 8, 0);
                game.Run(Tap(3, 3), Tap(3, 4));
                Until(game, () => LM.GetAllMiddleItems().Count(i => i.baseData.id == 1 || i.baseData.id == 2) >= 21 && LM.gameData.remainStep == 0);
                Until(game, () => game.Run("show").Contains("GameWinPage/Frame/Button-close"));
                string screen = game.Run("show");
                Assert.Contains("text Frame/ScoreText: " + LM.gameData.totalScore + "\n", screen);
                int stars = LM.GetCurrentStarCount();
                Assert.InRange(stars, 1, 3);
                Assert.Equal(stars, Stars("GameWinPage/Frame/Stars/Star"));
                Assert.Equal(3, PlayerPrefs.GetInt(InitScript.CURRENT_LEVEL));
                Assert.Equal(stars, PlayerPrefs.GetInt(InitScript.STAR_COUNT + 2));
                Assert.True(PlayerPrefs.GetInt(InitScript.SCORE + 2) > 0);
                game.Run("click " + UI + "GameWinPage/" + button, "wait 1");
                if (button == "Frame/Button-close")
                {
                    screen = game.Run("show");
                    string levels = "GameLevelPage/LevelRoot/Scroll View/Viewport/Content/LevelPage1/level_";
                    Assert.StartsWith("page GameLevelPage", screen);
                    Assert.Contains(levels + "3: 3\n", screen);
                    Assert.Contains(levels + "4: 4 [level_lock] (disabled)", screen);
                    Assert.Equal(stars, Stars(levels + "2/Stars/star"));
                    game.Run("click " + UI + levels + "2", "wait 1");
                }
                Assert.Contains("text Frame/LevelText: 1-" + (button == "Button-next" ? 3 : 2) + "\n", game.Run("show"));
                game.Run("click " + UI + "GiftPage/Frame/Button-Close");
                Settle(game);
                Assert.Equal(LM.data.moves.ToString(), Hud(game.Run("show"), "MoveText"));
            }
            Assert.Equal(3, LM.data.level);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void RateLevelShowsTheRatePageOnceAndItsButtonClosesIt()
        {
            using Game game = Play(2);
            for (int i = 0; i < 2; i++)
            {
                LM.data.level = 21;
                Paint((r, c) => 1 + (r + c) % 2);
                Put(3, 3, 8, 0);
                Put(3, 4, 8, 0);
                game.Run(Tap(3, 3), Tap(3, 4));
                Until(game, () => game.Run("show").Contains("GameWinPage/Frame/Button-close"));
                Assert.Equal(i == 0, game.Run("show").Contains("page GradePage"));
                if (i == 0)
                {
                    game.Run("click " + UI + "GradePage/Frame/Button-Free", "wait 1");
                    Assert.DoesNotContain("page GradePage", game.Run("show"));
                }
                game.Run("click " + UI + "GameWinPage/Frame/Button-close", "wait 1");
                AppFacade.Instance.SendMessageCommand("StartGame", 2);
                game.Run("wait 1", "click " + UI + "GiftPage/Frame/Button-Close");
                Settle(game);
            }
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void LoseWithNoMoveLeftShowsFailedPageThenRetryOrBack()
        {
            using Game game = Play(2);
            foreach (string button in new[] { "Button-retry", "Button-back" })
            {
                while (LM.GameState != GameState.OVER)
                {
                    Move(game);
                }
                game.Run("wait 1");
                Assert.Contains(LM.gameData.targetCount, n => n > 0);
                string screen = game.Run("show");
                Assert.Contains("page GameFailedPage\n", screen);
                Assert.DoesNotContain("GameFreePage", screen);
                game.Run("click " + UI + "GameFailedPage/Frame/" + button, "wait 1");
                if (button == "Button-retry")
                {
                    Assert.Contains("text Frame/LevelText: 1-2\n", game.Run("show"));
                    game.Run("click " + UI + "GiftPage/Frame/Button-Close");
                    Settle(game);
                    Assert.Equal("22", Hud(game.Run("show"), "MoveText"));
                }
            }
            Assert.StartsWith("page GameLevelPage", game.Run("show"));
            Assert.Equal(0, game.Errors);
        }
    }
}
