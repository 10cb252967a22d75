using System;
using System.Collections.Generic;
using System.Linq;
using LuaFramework;
using UnityEngine;
using Xunit;

namespace FruitGarden.Tests
{
    /// <summary>
    /// Levels 3-6: each board element played through the host's taps.
    /// </summary>
    public class BoardElementTests
    {
        private static Game Play(int level)
        {
            Game game = new Game();
            game.Run("wait 1");
            UnityEngine.Random.InitState(7);
            AppFacade.Instance.SendMessageCommand("StartGame", level);
            game.Run("wait 1", "click UIRoot/Canvas/NormalRoot/GiftPage/Frame/Button-Close");
            Settle(game);
            return game;
        }

        private static void Settle(Game game)
        {
            game.Run("wait 2");
            for (int i = 0; i < 40 && LM.GameState != GameState.PLAYING && LM.GameState != GameState.OVER; i++)
            {
                game.Run("wait 0.5");
            }
        }

        private static LevelManager LM => LevelManager.Instance;

        private static Square Sq(int r, int c) => LM.GetSquare(r, c);

        private static string Tap(Square s)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(s.transform.position);
            return FormattableString.Invariant($"tap {p.x} {p.y}");
        }

        private static void Swap(Game game, int r1, int c1, int r2, int c2)
        {
            game.Run(Tap(Sq(r1, c1)), Tap(Sq(r2, c2)));
            Settle(game);
        }

        private static string SpriteOf(Item item) => item.GetCurrentSprite().name;

        private static string Hud(Game game, string path) =>
            game.Run("show").Split('\n').First(l => l.Contains(path + ":")).Split(": ")[1].Trim();

        private static int Count(Func<Item, bool> match) =>
            LM.GetAllSquares().Count(s => s.MiddleItem != null && !s.MiddleItem.destroying && match(s.MiddleItem));

        private static int Color(int r, int c, Square a, Square b)
        {
            Square s = Sq(r, c);
            s = s == a ? b : s == b ? a : s;
            return s != null && s.MiddleItem is MatchItem && s.MiddleItem.baseData.id == 0 ? s.MiddleItem.color : -100 - r * 10 - c;
        }

        private static bool Lines(Square a, Square b, Square at)
        {
            int k = Color(at.row, at.col, a, b);
            int[] n = new int[4];
            int[][] d = { new[] { 0, 1 }, new[] { 0, -1 }, new[] { 1, 0 }, new[] { -1, 0 } };
            for (int i = 0; i < 4; i++)
            {
                while (Color(at.row + d[i][0] * (n[i] + 1), at.col + d[i][1] * (n[i] + 1), a, b) == k)
                {
                    n[i]++;
                }
            }
            return n[0] + n[1] >= 2 || n[2] + n[3] >= 2;
        }

        /// <summary>Plays some swap of two plain fruits that makes a line of plain fruits only.</summary>
        private static void AnyMove(Game game)
        {
            foreach (Square a in LM.GetAllSquares())
            {
                foreach (Square b in new[] { Sq(a.row, a.col + 1), Sq(a.row + 1, a.col) })
                {
                    if (b != null && a.MiddleItem.baseData.id == 0 && b.MiddleItem.baseData.id == 0 && (Lines(a, b, a) || Lines(a, b, b)))
                    {
                        Swap(game, a.row, a.col, b.row, b.col);
                        return;
                    }
                }
            }
            Assert.Fail("no move");
        }

        [Fact]
        public void ObstaclesTakeHitsAsTheirKindAllowsAndStopStripes()
        {
            using Game game = Play(3);
            Item stone = Sq(4, 6).MiddleItem, twoStone = Sq(4, 4).MiddleItem;
            Assert.Equal("stone_1", SpriteOf(stone));
            Swap(game, 5, 4, 5, 5);
            Assert.Equal(1, stone.life);
            Assert.Equal("stone_0", SpriteOf(stone));
            Assert.Equal(2, twoStone.life);

            Item rowTwoStone = Sq(6, 2).MiddleItem, moveStone = Sq(6, 4).MiddleItem, past1 = Sq(6, 5).MiddleItem, past2 = Sq(6, 6).MiddleItem;
            Swap(game, 4, 0, 4, 1);
            Assert.Equal(1, rowTwoStone.life);
            Assert.Equal("two_stone_0", SpriteOf(rowTwoStone));
            Assert.Equal(1, moveStone.life);
            Assert.Same(past1, Sq(6, 5).MiddleItem);
            Assert.Same(past2, Sq(6, 6).MiddleItem);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void LockOilAndJellyCoverAndCount()
        {
            using Game game = Play(3);
            Item locked = Sq(1, 1).MiddleItem, left = Sq(1, 0).MiddleItem;
            game.Run(Tap(Sq(1, 1)), Tap(Sq(1, 0)), Tap(Sq(1, 1)), "wait 1");
            Assert.Same(locked, Sq(1, 1).MiddleItem);
            Assert.Same(left, Sq(1, 0).MiddleItem);
            Assert.Equal("25", Hud(game, "MoveText"));
            Swap(game, 2, 2, 3, 2);
            Assert.NotNull(Sq(1, 1).CoverItem);
            Assert.Same(locked, Sq(1, 1).MiddleItem);
            Assert.NotNull(Sq(2, 1).MiddleItem);
            Assert.Equal(0, game.Errors);

            using Game play = Play(3);
            locked = Sq(1, 1).MiddleItem;
            Item oiled = Sq(1, 4).MiddleItem;
            Swap(play, 0, 3, 1, 3);
            Assert.Null(Sq(1, 1).CoverItem);
            Assert.Same(locked, Sq(1, 1).MiddleItem);
            Assert.Null(Sq(1, 4).CoverItem);
            Assert.Same(oiled, Sq(1, 4).MiddleItem);
            Assert.Equal(1, Sq(1, 2).BottomItem.life);
            Assert.Equal("jelly_0", SpriteOf(Sq(1, 2).BottomItem));
            Assert.Null(Sq(1, 3).BottomItem);
            Assert.Equal(new[] { 4, 1, 0 }, LM.gameData.targetCount);
            Assert.Equal("24", Hud(play, "MoveText"));
            Assert.Equal("4", Hud(play, "target1/Text"));
            Assert.Equal(0, play.Errors);
        }

        [Fact]
        public void FallsGoThroughDoorsAndAroundBars()
        {
            using Game game = Play(4);
            Item aboveDoor = Sq(2, 0).MiddleItem;
            Swap(game, 3, 2, 4, 2);
            Assert.Same(aboveDoor, Sq(4, 0).MiddleItem);
            Assert.Equal(Sq(4, 0).transform.position, aboveDoor.transform.position);

            Item barred = Sq(2, 6).MiddleItem, below = Sq(3, 6).MiddleItem;
            game.Run(Tap(Sq(2, 6)), Tap(Sq(3, 6)), "wait 1");
            Assert.Same(barred, Sq(2, 6).MiddleItem);
            Assert.Same(below, Sq(3, 6).MiddleItem);
            Swap(game, 5, 5, 5, 6);
            Assert.Same(barred, Sq(2, 6).MiddleItem);
            Assert.All(new[] { 3, 4, 5 }, r => Assert.NotNull(Sq(r, 6).MiddleItem));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void CollectiblesLeaveThroughExitsAndCount()
        {
            using Game game = Play(4);
            Item balloon = Sq(5, 2).MiddleItem, box = Sq(5, 4).MiddleItem;
            Swap(game, 5, 3, 6, 3);
            Assert.True(balloon == null && box == null);
            Assert.Equal(new[] { 1, 1 }, LM.gameData.targetCount);
            Assert.Equal("1", Hud(game, "target1/Text"));
            Assert.Equal("1", Hud(game, "target2/Text"));
            Assert.Equal(1, Count(i => i.baseData.id == 11));
            Assert.Equal(1, Count(i => i.baseData.id == 13));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void RoadsMoveTheirCellsAndVirusSpreadsUnlessHit()
        {
            using Game game = Play(5);
            Item[] road = Enumerable.Range(0, 7).Select(c => Sq(6, c).MiddleItem).ToArray();
            List<Item> viruses = LM.GetAllItemByID(10);
            Swap(game, 0, 2, 1, 2);
            for (int c = 0; c < 7; c++)
            {
                Assert.Same(road[c], Sq(6, (c + 1) % 7).MiddleItem);
                Assert.Equal(Sq(6, (c + 1) % 7).transform.position, road[c].transform.position);
            }
            List<Item> grown = LM.GetAllItemByID(10).Except(viruses).ToList();
            Assert.Single(grown);
            Assert.Contains(viruses, v => LM.IsNeighbor(v.square, grown[0].square));

            using Game hit = Play(5);
            Item near = Sq(2, 5).MiddleItem;
            Swap(hit, 3, 3, 3, 4);
            Assert.True(near == null);
            Assert.Equal(1, Count(i => i.baseData.id == 10));
            Assert.Equal(1, LM.gameData.targetCount[0]);
            Assert.Equal(0, hit.Errors);
        }

        [Fact]
        public void AddStepFruitGivesFiveMovesAndSeedKingSowsThree()
        {
            using Game game = Play(6);
            Swap(game, 4, 0, 4, 1);
            Assert.Equal("24", Hud(game, "MoveText"));

            Item king = Sq(6, 6).MiddleItem;
            Assert.Equal("seed_king_2", SpriteOf(king));
            Swap(game, 6, 4, 6, 5);
            Assert.Equal(1, king.life);
            Assert.Equal("seed_king_0", SpriteOf(king));
            Assert.Equal(3, Count(i => i.baseData.id == 0 && i.color == 5));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void CountdownLosesAtZeroAndBubbleChangesColour()
        {
            using Game game = Play(6);
            RemainItem countdown = (RemainItem)Sq(0, 3).MiddleItem;
            Item bubble = Sq(2, 2).MiddleItem;
            int colour = bubble.color;
            Assert.Equal("num_4", countdown.remainRenderer.sprite.name);
            AnyMove(game);
            Assert.Equal("num_3", countdown.remainRenderer.sprite.name);
            Assert.NotEqual(colour, bubble.color);
            Assert.Equal("bubble_" + bubble.color, SpriteOf(bubble));
            for (int i = 0; i < 3; i++)
            {
                Assert.False(LM.IsLose);
                AnyMove(game);
            }
            Assert.True(LM.IsLose);
            Assert.Contains("page GameFailedPage", game.Run("wait 1", "show"));
            Assert.Equal(0, game.Errors);
        }
    }
}
