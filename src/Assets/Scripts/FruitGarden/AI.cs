/*
 * Finds a swap of two neighbouring squares that would give a combination and hints it, or
 * reshuffles plain fruit when no swap exists. OnCheckPossibleCombines clears the old hint, calls
 * FindMove, and then either starts tips on the pair found or calls LevelManager.NoMatches.
 * OnFindNewMatch permutes fruit with the same FindMove check, then tweens the moved items and sets
 * the state to TWEENING. The single Instance keeps the current hint pair between calls.
 */
using System.Collections.Generic;
using DG.Tweening;

namespace FruitGarden
{
    /// <summary>
    /// 提示可交换的方块，无可消除时重新洗牌
    /// </summary>
    public class AI
    {
        public static readonly AI Instance = new AI();

        /// <summary>
        /// The two hinted items, or null when no hint is showing.
        /// </summary>
        private MiddleItem[] tips;

        /// <summary>
        /// 查找可消除的交换：有则闲置时晃动提示，无则提示无可消除
        /// </summary>
        public void OnCheckPossibleCombines()
        {
            ResetTips();
            Square[] move = FindMove();
            if (move == null)
            {
                LevelManager.Instance.NoMatches();
                return;
            }
            tips = new MiddleItem[] { move[0].MiddleItem, move[1].MiddleItem };
            foreach (MiddleItem item in tips)
            {
                item.ShowTips();
            }
        }

        public void ResetTips()
        {
            if (tips != null)
            {
                foreach (MiddleItem item in tips)
                {
                    if (item != null)
                    {
                        item.StopTips();
                    }
                }
            }
            tips = null;
        }

        private static bool IsSpecial(MiddleItem item)
        {
            MatchItem match = item as MatchItem;
            // Kinds 1 to 3 count as special, and two specials swapped together always count as a
            // combination.
            return match != null && match.kinds >= 1 && match.kinds <= 3;
        }

        /// <summary>
        /// 能否组成特殊组合或三连
        /// </summary>
        private static bool CanCombine(Square a, Square b)
        {
            ColorfulItem ca = a.MiddleItem as ColorfulItem;
            ColorfulItem cb = b.MiddleItem as ColorfulItem;
            // && binds tighter than ||, so the three conditions are alternatives.
            if (IsSpecial(a.MiddleItem) && IsSpecial(b.MiddleItem) || ca != null && ca.CheckSwitchWithItem(b.MiddleItem) || cb != null && cb.CheckSwitchWithItem(a.MiddleItem))
            {
                return true;
            }
            // Trial swap: only the squares' MiddleItem references are exchanged, and each square
            // counts the matches around it. The original items are put back before returning, and
            // item.square is never touched.
            MiddleItem temp = a.MiddleItem;
            a.MiddleItem = b.MiddleItem;
            b.MiddleItem = temp;
            bool result = a.FindMatchAround().Count >= 3 || b.FindMatchAround().Count >= 3;
            b.MiddleItem = a.MiddleItem;
            a.MiddleItem = temp;
            return result;
        }

        private static Square[] FindMove()
        {
            LevelManager level = LevelManager.Instance;
            foreach (Square square in level.GetAllSquares())
            {
                if (!square.CanSelected())
                {
                    continue;
                }
                // Checking only right and bottom neighbours covers each adjacent pair once. The
                // first pair in GetAllSquares order is returned. CanBeCross is checked from the
                // first square only.
                Square[] next = { level.GetRightNeighbor(square), level.GetBottomNeighbor(square) };
                for (int i = 0; i < 2; i++)
                {
                    if (next[i] != null && next[i].CanSelected() && square.CanBeCross(i == 0 ? Direction.RIGHT : Direction.DOWN) && CanCombine(square, next[i]))
                    {
                        return new Square[] { square, next[i] };
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 重新打乱普通水果，直到有可消除的交换且没有现成的三连
        /// </summary>
        public void OnFindNewMatch()
        {
            LevelManager level = LevelManager.Instance;
            // Only plain fruit moves: a MatchItem with id 0, kinds 0, no cover and not being
            // destroyed. All other items stay where they are.
            List<Square> squares = level.GetAllSquares().FindAll(s => s.MiddleItem is MatchItem && s.MiddleItem.baseData.id == 0 && s.MiddleItem.kinds == 0 && s.CoverItem == null && !s.MiddleItem.destroying);
            List<MiddleItem> items = squares.ConvertAll(s => s.MiddleItem);
            // Up to 1000 Fisher–Yates shuffles. From round 100 on, one random item also gets a new
            // color in [0, colorLimit) each round. The loop stops at the first layout with no
            // ready match and a valid move; otherwise the last layout stays.
            for (int n = 0; n < 1000 && items.Count > 0; n++)
            {
                for (int i = items.Count - 1; i > 0; i--)
                {
                    int k = UnityEngine.Random.Range(0, i + 1);
                    MiddleItem temp = items[i];
                    items[i] = items[k];
                    items[k] = temp;
                }
                if (n >= 100)
                {
                    MiddleItem item = items[UnityEngine.Random.Range(0, items.Count)];
                    item.color = item.baseData.color = UnityEngine.Random.Range(0, level.data.colorLimit);
                    item.Refresh();
                }
                for (int i = 0; i < items.Count; i++)
                {
                    // squares keeps its order and receives the permuted items index by index.
                    squares[i].MiddleItem = items[i];
                }
                if (level.GetMatch().Count == 0 && FindMove() != null)
                {
                    break;
                }
            }
            // Each item's square is set only now. It moves to its square over 0.5 s and clears
            // tweening when the move ends. State becomes TWEENING even when no item moved.
            for (int i = 0; i < items.Count; i++)
            {
                MiddleItem item = items[i];
                item.square = squares[i];
                item.tweening = true;
                item.transform.DOMove(squares[i].transform.position, 0.5f).OnComplete(() => item.tweening = false);
            }
            level.GameState = GameState.TWEENING;
        }
    }
}
