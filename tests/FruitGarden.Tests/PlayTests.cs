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

        static Game Play(int level, int seed = 5, Game game = null)
        {
            game ??= new Game();
            game.Run("wait 1");
            UnityEngine.Random.InitState(seed);
            AppFacade.Instance.SendMessageCommand("StartGame", level);
            game.Run("wait 1", "click " + UI + "GiftPage/Frame/Button-Close");
            Until(game, () => LM.GameState == GameState.PLAYING);
            return game;
        }

        static void Until(Game game, Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                game.Run("wait 0.25");
            }
            Assert.True(done());
        }

        static string Tap(int r, int c)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(Sq(r, c).transform.position);
            return FormattableString.Invariant($"tap {p.x} {p.y}");
        }

        static void Swap(Game game, int r1, int c1, int r2, int c2)
        {
            game.Run(Tap(r1, c1), Tap(r2, c2), "wait 0.25");
            Until(game, () => LM.GameState == GameState.PLAYING);
        }

        static Item Put(int r, int c, int id, int color)
        {
            Item item = ItemFactory.Instance.CreateItem(new BaseItemData(id, color));
            Sq(r, c).AddItem(item);
            return item;
        }

        /// <summary>Fills the board with plain fruits of these colours.</summary>
        static void Paint(Func<int, int, int> color)
        {
            foreach (Square s in LM.GetAllSquares())
            {
                Put(s.row, s.col, 0, color(s.row, s.col));
            }
        }

        /// <summary>Colours 0, 3, 4 on diagonals: no line, and the colours 1 and 2 that tests place stand alone.</summary>
        static int Base(int r, int c) => new[] { 0, 3, 4 }[(r + c) % 3];

        /// <summary>Five colours in a pattern that holds no line and no move.</summary>
        static int NoMove(int r, int c) => (r + 2 * c) % 5;

        static string Hud(string screen, string name) => screen.Split('\n').First(l => l.Contains("ScoreBoard/" + name + ":")).Split(": ")[1];

        static bool Gone(Item item) => item == null || item.destroying;

        static int Color(int r, int c) => Sq(r, c)?.MiddleItem is MatchItem m && m.kinds == 0 && !m.destroying ? m.color : -1 - r * 100 - c;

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
    }
}
