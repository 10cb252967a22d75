/*
 * Plays levels 3 to 6 from a fresh save with random seed 7, then drives swaps and taps through the
 * Game helper. The tests check how covers, jelly, stones, doors, bars, exits, roads, viruses,
 * counters and bubbles react. Items are captured before a move and compared by reference
 * afterwards, which shows whether a square kept, lost or received an object.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static FruitGarden.Tests.Game;

namespace FruitGarden.Tests
{
    /// <summary>
    /// 第3-6关的棋盘元素
    /// </summary>
    public class BoardElementTests
    {
        /// <summary>
        /// Several elements show their remaining hits in the sprite. For example, a stone with life
        /// 2 shows stone_1, and after one hit it has life 1 and shows stone_0.
        /// </summary>
        static string SpriteOf(Item item) => item.GetCurrentSprite().name;

        /// <summary>
        /// Skips empty squares and items already being destroyed, so an item on its way off the
        /// board is not counted.
        /// </summary>
        static int Count(int id) => LM.GetAllMiddleItems().Count(i => i != null && !i.destroying && i.baseData.id == id);

        /// <summary>一次交换：锁和油去掉、水果留下，果冻掉一层，目标和步数都数到</summary>
        [Fact]
        public void BoardElements()
        {
            using Game game = Play(3, 7);
            // Captured before the swap so that Assert.Same can show the fruit under the lock and
            // under the oil is still the same object, only uncovered.
            Item locked = Sq(1, 1).MiddleItem, oiled = Sq(1, 4).MiddleItem;
            game.Swap(0, 3, 1, 3);
            Assert.Null(Sq(1, 1).CoverItem);
            Assert.Same(locked, Sq(1, 1).MiddleItem);
            Assert.Null(Sq(1, 4).CoverItem);
            Assert.Same(oiled, Sq(1, 4).MiddleItem);
            Assert.Equal(1, Sq(1, 2).BottomItem.life);
            Assert.Equal("jelly_0", SpriteOf(Sq(1, 2).BottomItem));
            Assert.Null(Sq(1, 3).BottomItem);
            Assert.Equal(new[] { 4, 1, 0 }, LM.gameData.targetCount);
            game.Run("wait 1");
            Assert.Equal("24", game.Hud("MoveText"));
            Assert.Equal("4", game.Hud("target1/Text"));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void LockedFruitStaysAndCoversTakeNoHitFromBeside()
        {
            using Game game = Play(3, 7);
            Item locked = Sq(1, 1).MiddleItem, left = Sq(1, 0).MiddleItem;
            // Trying to swap the locked fruit with its left neighbour moves neither of them.
            game.Run(Tap(1, 1), Tap(1, 0), Tap(1, 1), "wait 1");
            Assert.Same(locked, Sq(1, 1).MiddleItem);
            Assert.Same(left, Sq(1, 0).MiddleItem);
            game.Swap(2, 2, 3, 2);
            Assert.NotNull(Sq(1, 1).CoverItem);
            Assert.Same(locked, Sq(1, 1).MiddleItem);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void ObstaclesTakeHitsAsTheirKindAllowsAndStopStripes()
        {
            using Game game = Play(3, 7);
            Item stone = Sq(4, 6).MiddleItem, twoStone = Sq(4, 4).MiddleItem;
            Assert.Equal("stone_1", SpriteOf(stone));
            game.Swap(5, 4, 5, 5);
            Assert.Equal(1, stone.life);
            Assert.Equal("stone_0", SpriteOf(stone));
            Assert.Equal(2, twoStone.life);

            Item rowTwoStone = Sq(6, 2).MiddleItem, moveStone = Sq(6, 4).MiddleItem, past1 = Sq(6, 5).MiddleItem, past2 = Sq(6, 6).MiddleItem;
            // Per the test name, this swap sends a stripe along row 6. The two-stone and the stone
            // in column 4 each lose one life, and the stripe stops there, so the fruits in columns
            // 5 and 6 stay the same objects.
            game.Swap(4, 0, 4, 1);
            Assert.Equal(1, rowTwoStone.life);
            Assert.Equal("two_stone_0", SpriteOf(rowTwoStone));
            Assert.Equal(1, moveStone.life);
            Assert.Same(past1, Sq(6, 5).MiddleItem);
            Assert.Same(past2, Sq(6, 6).MiddleItem);
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void FallsGoThroughDoorsAndNotAcrossBars()
        {
            using Game game = Play(4, 7);
            Item aboveDoor = Sq(2, 0).MiddleItem;
            game.Swap(3, 2, 4, 2);
            // The fruit from (2,0) ends two rows lower, and its position equals the square's, so
            // its fall has finished.
            Assert.Same(aboveDoor, Sq(4, 0).MiddleItem);
            Assert.Equal(Sq(4, 0).transform.position, aboveDoor.transform.position);

            Item barred = Sq(2, 6).MiddleItem, below = Sq(3, 6).MiddleItem;
            // A swap across the bar between rows 2 and 3 in column 6 leaves both fruits in place.
            game.Run(Tap(2, 6), Tap(3, 6), "wait 1");
            Assert.Same(barred, Sq(2, 6).MiddleItem);
            Assert.Same(below, Sq(3, 6).MiddleItem);
            // After the match below, rows 3 to 5 of column 6 are filled again while the fruit at
            // (2,6) stays, so nothing fell across the bar.
            game.Swap(5, 5, 5, 6);
            Assert.Same(barred, Sq(2, 6).MiddleItem);
            Assert.All(new[] { 3, 4, 5 }, r => Assert.NotNull(Sq(r, 6).MiddleItem));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void CollectiblesLeaveThroughExitsAndCount()
        {
            using Game game = Play(4, 7);
            Item balloon = Sq(5, 2).MiddleItem, box = Sq(5, 4).MiddleItem;
            game.Swap(5, 3, 6, 3);
            // Checked with == rather than Assert.Null, because a destroyed Unity object compares
            // equal to null although the variable still refers to it.
            Assert.True(balloon == null && box == null);
            Assert.Equal(new[] { 1, 1 }, LM.gameData.targetCount);
            game.Run("wait 1");
            Assert.Equal("1", game.Hud("target1/Text"));
            Assert.Equal("1", game.Hud("target2/Text"));
            Assert.Equal(new[] { 1, 1 }, new[] { Count(11), Count(13) });
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void RoadsMoveTheirCellsAndVirusSpreadsUnlessHit()
        {
            using Game game = Play(5, 7);
            Item[] road = Enumerable.Range(0, 7).Select(c => Sq(6, c).MiddleItem).ToArray();
            List<Item> viruses = LM.GetAllItemByID(10);
            game.Swap(0, 2, 1, 2);
            for (int c = 0; c < 7; c++)
            {
                // Each road item moves one column right and the last one wraps round: the item
                // from column 6 goes to (6 + 1) % 7 = column 0.
                Assert.Same(road[c], Sq(6, (c + 1) % 7).MiddleItem);
                Assert.Equal(Sq(6, (c + 1) % 7).transform.position, road[c].transform.position);
            }
            // These are the viruses (id 10) that were not there before the move. Exactly one
            // appears, next to an old one, since no virus was hit.
            List<Item> grown = LM.GetAllItemByID(10).Except(viruses).ToList();
            Assert.Single(grown);
            Assert.Contains(viruses, v => LM.IsNeighbor(v.square, grown[0].square));

            using Game hit = Play(5, 7);
            // A second game on the same level and seed. This time the swap removes the item at
            // (2,5), and only one virus is left.
            Item near = Sq(2, 5).MiddleItem;
            hit.Swap(3, 3, 3, 4);
            Assert.True(near == null);
            Assert.Equal(1, Count(10));
            Assert.Equal(1, LM.gameData.targetCount[0]);
            Assert.Equal(0, hit.Errors);
        }

        [Fact]
        public void AddStepFruitGivesFiveMovesAndSeedKingSowsThree()
        {
            using Game game = Play(6, 7);
            game.Swap(4, 0, 4, 1);
            Assert.Equal("24", game.Hud("MoveText"));

            Item king = Sq(6, 6).MiddleItem;
            Assert.Equal("seed_king_2", SpriteOf(king));
            game.Swap(6, 4, 6, 5);
            Assert.Equal(1, king.life);
            Assert.Equal("seed_king_0", SpriteOf(king));
            // Counts plain fruits (id 0) of colour 5 on the whole board; exactly three are
            // expected after one hit on the king.
            Assert.Equal(3, LM.GetAllMiddleItems().Count(i => i.baseData.id == 0 && i.color == 5));
            Assert.Equal(0, game.Errors);
        }

        [Fact]
        public void CountdownLosesAtZeroAndBubbleChangesColour()
        {
            using Game game = Play(6, 7);
            // Cast to RemainItem so its number sprite can be read through remainRenderer.
            RemainItem countdown = (RemainItem)Sq(0, 3).MiddleItem;
            Item bubble = Sq(2, 2).MiddleItem;
            int colour = bubble.color;
            Assert.Equal("num_4", countdown.remainRenderer.sprite.name);
            game.Swap(FindMove());
            Assert.Equal("num_3", countdown.remainRenderer.sprite.name);
            Assert.NotEqual(colour, bubble.color);
            // A bubble's sprite follows its current colour; for example, colour 2 shows bubble_2.
            Assert.Equal("bubble_" + bubble.color, SpriteOf(bubble));
            // The countdown started at 4 and shows 3 after the first swap. Each of these three
            // swaps lowers it by one more, and the level is lost only when it reaches zero.
            for (int i = 0; i < 3; i++)
            {
                Assert.False(LM.IsLose);
                game.Swap(FindMove());
            }
            Assert.True(LM.IsLose);
            Assert.Contains("page GameFailedPage", game.Run("wait 1", "show"));
            Assert.Equal(0, game.Errors);
        }
    }
}
