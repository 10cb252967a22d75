/*
 * Models one cell of the match board: it holds up to three stacked items (bottom, middle, cover)
 * plus a fence item on each of its four edges, places them at its world position, and answers
 * board questions for the level logic. Neighbours come from LevelManager.Instance.GetSquare by row
 * and column offsets, so match scanning, fence checks and neighbour lookups all walk the grid
 * through that call. Crashes pass through the layers from the top down and report each broken
 * item's score on two static events shared by every square. Selection, swapping, falling and
 * conveyor moves act on the middle item, which a locking cover item pins in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using DG.Tweening;
using FruitGarden;
using DG.Tweening.Core;
using PribeZa.UI;
using LuaFramework;

namespace FruitGarden
{
    /// <summary>
    /// 消除事件类
    /// </summary>
    public class SquareEvent : UnityEvent<Square, int, CrashType>
    {
    }

    /// <summary>
    /// 棋盘格子：底层、中层、覆盖层物件和四边的栏杆
    /// </summary>
    public class Square : MonoBehaviour, System.IComparable<Square>
    {
        /// <summary>
        /// Edge length of one cell in world units; cell positions, the fence offset (half a cell)
        /// and conveyor offsets are all derived from it.
        /// </summary>
        public const float SIZE = 0.512f;

        /// <summary>
        /// 上、下、左、右四个方向的行列偏移和世界方向
        /// </summary>
        private static readonly int[] rowOffsets = { -1, 1, 0, 0 };
        /// <summary>
        /// Index order is up, down, left, right, shared with directionVectors and OutItems. Open
        /// pairs 0/1 and 2/3 as opposite edges, and Line walks firstDirection and firstDirection +
        /// 1, with Direction values cast to int used as indexes. Up is row - 1 because SetPosition
        /// lays rows downward in world space.
        /// </summary>
        private static readonly int[] colOffsets = { 0, 0, -1, 1 };
        private static readonly Vector3[] directionVectors = { Vector3.up, Vector3.down, Vector3.left, Vector3.right };

        /// <summary>
        /// Static and shared by every square: listeners get the square, the crashed item's score
        /// and the crash type. OnSquareInterCrash fires from OnInternalCrash, OnSquareExterCrash
        /// from OnExternalCrash.
        /// </summary>
        public static SquareEvent OnSquareInterCrash = new SquareEvent();
        public static SquareEvent OnSquareExterCrash = new SquareEvent();

        public int row;
        public int col;
        public bool Interactable = true;

        [System.NonSerialized]
        public BottomItem BottomItem;
        [System.NonSerialized]
        public MiddleItem MiddleItem;
        [System.NonSerialized]
        public CoverItem CoverItem;
        /// <summary>
        /// 四边栏杆(上、下、左、右)
        /// </summary>
        [System.NonSerialized]
        public OutItem[] OutItems = new OutItem[4];

        /// <summary>
        /// A cover item with CanLock pins the middle item; CanSelected, HaveFallableItem and
        /// HaveFixedItem all read this.
        /// </summary>
        private bool Locked
        {
            get { return CoverItem != null && CoverItem.CanLock; }
        }

        private Item[] Items
        {
            // Builds a fresh array on each call, ordered bottom, middle, cover; slots may be null,
            // so callers check each entry. Fence items are not included.
            get { return new Item[] { BottomItem, MiddleItem, CoverItem }; }
        }

        private static bool Alive(Item item)
        {
            // An item counts only while it exists and has not started destroying.
            return item != null && !item.destroying;
        }

        public void SetPosition(int row, int col, Vector3 startPos)
        {
            this.row = row;
            this.col = col;
            // Centres the cell in its grid slot, with rows going down: row 0, col 0 lands at
            // startPos + (0.256, -0.256, 0); row 2, col 1 at startPos + (0.768, -1.28, 0).
            transform.localPosition = startPos + new Vector3((col + 0.5f) * SIZE, -(row + 0.5f) * SIZE, 0);
        }

        public Vector3 GetUpPos()
        {
            return transform.position + Vector3.up * SIZE;
        }

        public Vector3 GetBottomPos()
        {
            return transform.position + Vector3.down * SIZE;
        }

        public Vector3 GetLeftPos()
        {
            return transform.position + Vector3.left * SIZE;
        }

        public Vector3 GetRightPos()
        {
            return transform.position + Vector3.right * SIZE;
        }

        private Square Neighbor(int direction)
        {
            // Line and Open both treat a null result as no neighbour.
            return LevelManager.Instance.GetSquare(row + rowOffsets[direction], col + colOffsets[direction]);
        }

        /// <summary>
        /// 放入物件(替换并销毁同层旧物件)
        /// </summary>
        public void AddItem(Item item)
        {
            Item old;
            item.square = this;
            // Fences go in the slot named by their own outData.direction and sit half a cell out
            // toward that edge. Other items replace the layer matching their type, with anything
            // that is neither bottom nor cover taken as middle, and sit at the cell centre.
            if (item is OutItem)
            {
                int direction = ((OutItem)item).outData.direction;
                old = OutItems[direction];
                OutItems[direction] = (OutItem)item;
                item.transform.position = transform.position + directionVectors[direction] * (SIZE / 2);
            }
            else
            {
                if (item is BottomItem)
                {
                    old = BottomItem;
                    BottomItem = (BottomItem)item;
                }
                else if (item is CoverItem)
                {
                    old = CoverItem;
                    CoverItem = (CoverItem)item;
                }
                else
                {
                    old = MiddleItem;
                    MiddleItem = (MiddleItem)item;
                }
                item.transform.position = transform.position;
            }
            // The replaced item is destroyed only if it was still alive and is a different object,
            // so re-adding the item already in the slot keeps it.
            if (Alive(old) && old != item)
            {
                Destroy(old.gameObject);
            }
        }

        private bool Crashed(Item item, bool crashed, CrashType type, SquareEvent crashEvent)
        {
            if (crashed)
            {
                // Fires only on a real crash, with the score looked up in Data.ItemInfos by the
                // item's base id. The flag is passed back so OnInternalCrash can chain on it.
                crashEvent.Invoke(this, Data.ItemInfos[item.baseData.id].score, type);
            }
            return crashed;
        }

        /// <summary>
        /// 格子内消除：覆盖物先受击并保护中层，中层碎了底层跟着碎
        /// </summary>
        public void OnInternalCrash(CrashType type, Item crushItem = null)
        {
            // A living cover absorbs the whole hit: the method returns whether or not the cover
            // broke, so middle and bottom stay untouched this time.
            if (Alive(CoverItem))
            {
                Crashed(CoverItem, CoverItem.OnInternalCrush(type, crushItem), type, OnSquareInterCrash);
                return;
            }
            // Stops if the middle item is already destroying or survives the hit. The bottom layer
            // is reached only when there is no middle item or the middle item has just broken, so
            // one crash can break both.
            if (MiddleItem != null && (MiddleItem.destroying || !Crashed(MiddleItem, MiddleItem.OnInternalCrush(type, crushItem), type, OnSquareInterCrash)))
            {
                return;
            }
            if (Alive(BottomItem))
            {
                Crashed(BottomItem, BottomItem.OnInternalCrush(type, crushItem), type, OnSquareInterCrash);
            }
        }

        /// <summary>
        /// 相邻消除波及
        /// </summary>
        public void OnExternalCrash(CrashType type)
        {
            // The exposed item is the cover if it is alive, otherwise the middle item; bottom
            // items never take crashes from neighbours.
            Item item = Alive(CoverItem) ? CoverItem : (Item)MiddleItem;
            if (Alive(item))
            {
                Crashed(item, item.OnExternalCrush(type), type, OnSquareExterCrash);
            }
        }

        private int MatchColor()
        {
            // -1 means the cell cannot take part in a match; only a living MatchItem in the middle
            // layer has a colour.
            return MiddleItem is MatchItem && !MiddleItem.destroying ? MiddleItem.color : -1;
        }

        /// <summary>
        /// 从本格朝两个方向(上下或左右)找同色的格子
        /// </summary>
        private List<Square> Line(int firstDirection, int color)
        {
            List<Square> line = new List<Square>();
            // Walks firstDirection, then firstDirection + 1 (left then right, or up then down),
            // stopping at a null neighbour or the first cell whose colour differs; the start cell
            // itself is not included. For example, colours A A [A] B from left to right give two
            // squares for LEFT.
            for (int direction = firstDirection; direction <= firstDirection + 1; direction++)
            {
                Square next = Neighbor(direction);
                while (next != null && next.MatchColor() == color)
                {
                    line.Add(next);
                    next = next.Neighbor(direction);
                }
            }
            return line;
        }

        /// <summary>
        /// 查找经过本格的同色连线(NONE: 横竖两向中够长的; HORIZONTAL/VERTICAL: 单向整条)
        /// </summary>
        public List<Square> FindMatchAround(FindSeparating separating = FindSeparating.NONE, int matchs = 3, Dictionary<int, Square> map = null)
        {
            List<Square> result = new List<Square>();
            int color = MatchColor();
            // Cells without a match colour return an empty list rather than a list holding
            // themselves.
            if (color < 0)
            {
                return result;
            }
            result.Add(this);
            List<Square> horizontal = Line((int)Direction.LEFT, color);
            List<Square> vertical = Line((int)Direction.UP, color);
            // With NONE, each axis is added only if its run, counting this cell, reaches matchs.
            // For example, two others left and right plus self makes 3 ≥ 3 and is added, while one
            // above plus self makes 2 and is not, giving 3 squares. HORIZONTAL or VERTICAL adds
            // just that axis whatever its length, so the result may be shorter than matchs.
            bool oneWay = separating != FindSeparating.NONE;
            if (separating != FindSeparating.VERTICAL && (oneWay || horizontal.Count + 1 >= matchs))
            {
                result.AddRange(horizontal);
            }
            if (separating != FindSeparating.HORIZONTAL && (oneWay || vertical.Count + 1 >= matchs))
            {
                result.AddRange(vertical);
            }
            // The map is filled only when the result has at least matchs squares. Keys are row *
            // 100 + col (row 3, col 5 gives 305), so a square found from several cells is stored
            // once.
            if (map != null && result.Count >= matchs)
            {
                foreach (Square square in result)
                {
                    map[square.row * 100 + square.col] = square;
                }
            }
            return result;
        }

        public bool CanSelected()
        {
            // Every condition must hold: the cell is interactable, the middle item is alive,
            // switchable and not falling, and no locking cover sits on it.
            return Interactable && Alive(MiddleItem) && MiddleItem.CanSwitch && !MiddleItem.isFalling && !Locked;
        }

        public void OnSelected()
        {
            if (MiddleItem != null)
            {
                // Scales from originalScale rather than from the current scale, so repeated
                // selection never compounds; OnDeSelected tweens back to the same base.
                MiddleItem.transform.DOScale(MiddleItem.originalScale * 1.15f, 0.1f);
            }
        }

        public void OnDeSelected()
        {
            if (MiddleItem != null)
            {
                MiddleItem.transform.DOScale(MiddleItem.originalScale, 0.1f);
            }
        }

        private Direction DirectionTo(Square target)
        {
            // Rows are compared before columns, so a diagonal target reports UP or DOWN, and the
            // same cell reports RIGHT.
            if (target.row < row)
            {
                return Direction.UP;
            }
            if (target.row > row)
            {
                return Direction.DOWN;
            }
            return target.col < col ? Direction.LEFT : Direction.RIGHT;
        }

        /// <summary>
        /// 与相邻格交换，交换完由LevelManager.CheckSwitchType判断
        /// </summary>
        public bool SwitchWith(Square target)
        {
            // Both cells must be selectable, and the edge from this cell toward the target must be
            // open (no fence on either side). The target's item moves first, then this cell's;
            // ReSwitchWith keeps the same order but skips every check.
            if (!CanSelected() || !target.CanSelected() || !CanBeCross(DirectionTo(target)))
            {
                return false;
            }
            target.MiddleItem.SwitchTo(this, false);
            MiddleItem.SwitchTo(target, true);
            return true;
        }

        public void ReSwitchWith(Square target)
        {
            target.MiddleItem.ReSwitchTo(this, false);
            MiddleItem.ReSwitchTo(target, true);
        }

        /// <summary>
        /// 该方向的边上没有栏杆(本格这边和邻格对面那边都没有)
        /// </summary>
        private bool Open(int direction)
        {
            Square neighbor = Neighbor(direction);
            // Maps up to down and left to right: 0→1, 1→0, 2→3, 3→2. The edge is open only when
            // this cell has no fence there and the neighbour, if any, has none on its facing side.
            int opposite = direction % 2 == 0 ? direction + 1 : direction - 1;
            return OutItems[direction] == null && (neighbor == null || neighbor.OutItems[opposite] == null);
        }

        /// <summary>
        /// 能否朝该方向穿过(栏杆挡住; 斜向两边都挡才不通)
        /// </summary>
        public bool CanBeCross(Direction direction)
        {
            switch (direction)
            {
                // A diagonal step is blocked only when both of its orthogonal edges are fenced;
                // for example, LEFT_UP passes if the top edge is open, even with a fence on the
                // left.
                case Direction.LEFT_UP:
                    return Open((int)Direction.UP) || Open((int)Direction.LEFT);
                case Direction.RIGHT_UP:
                    return Open((int)Direction.UP) || Open((int)Direction.RIGHT);
                case Direction.LEFT_DOWN:
                    return Open((int)Direction.DOWN) || Open((int)Direction.LEFT);
                case Direction.RIGHT_DOWN:
                    return Open((int)Direction.DOWN) || Open((int)Direction.RIGHT);
                default:
                    return Open((int)direction);
            }
        }

        public bool CanBeFalled()
        {
            // Only an empty middle slot can receive a falling item; an item that is still
            // destroying keeps the slot filled.
            return MiddleItem == null;
        }

        public bool HaveFallableItem()
        {
            return Alive(MiddleItem) && MiddleItem.canFall && !Locked;
        }

        public bool HaveFixedItem()
        {
            // A middle item is fixed when it cannot fall or is pinned by a locking cover; unlike
            // HaveFallableItem, this does not check destroying.
            return MiddleItem != null && (!MiddleItem.canFall || Locked);
        }

        public bool HasUnDestoryItem()
        {
            return MiddleItem is FunctionItem || MiddleItem != null && (MiddleItem.baseData.id == 11 || MiddleItem.baseData.id == 13);
        }

        public bool FallTo(Square next, FallInfo info)
        {
            // Delegates to the middle item, so callers must make sure one is present.
            return MiddleItem.FallTo(next, info);
        }

        /// <summary>
        /// 每回合更新格子里的物件
        /// </summary>
        public void OnUpdate()
        {
            foreach (Item item in Items)
            {
                if (Alive(item))
                {
                    // Only living items are updated, in bottom, middle, cover order.
                    item.OnUpdate();
                }
            }
        }

        public void SetOrder(int order)
        {
            foreach (Item item in Items)
            {
                // Null is the only skip here, so items that are already destroying still get their
                // order set or reset.
                if (item != null)
                {
                    item.SetOrder(order);
                }
            }
        }

        public void ResetOrder()
        {
            foreach (Item item in Items)
            {
                if (item != null)
                {
                    item.ResetOrder();
                }
            }
        }

        public void SetAsRoad(int direction)
        {
            // Needs a child named Road with a SpriteRenderer. The sprite path is built from the
            // direction; for example, 2 gives Sprites/road_2 under Resources.
            GameObject road = transform.Find("Road").gameObject;
            road.SetActive(true);
            road.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/road_" + direction);
        }

        /// <summary>
        /// 传送带：本格物件从from格移过来(不相邻时从outDir方向移出、从inDir方向移入)
        /// </summary>
        public void TransferTo(Square from, int outDir = -1, int inDir = -1)
        {
            // Animates the items already placed in this cell's three layers; fences stay where
            // they are. Each item is flagged tweening until its sequence ends, and then
            // OnMoveFinished is called.
            foreach (Item item in Items)
            {
                if (item == null)
                {
                    continue;
                }
                Transform itemTransform = item.transform;
                Sequence seq = DOTween.Sequence();
                item.tweening = true;
                if (outDir >= 0)
                {
                    // With outDir, the item first slides for 0.15s to one cell past from in
                    // outDir, then jumps to one cell opposite inDir from this cell and slides for
                    // 0.3s into place. For example, inDir 2 (left) restarts it 0.512 to the right.
                    // A direction of 4 or more adds no offset. Without outDir there is only the
                    // 0.3s slide from wherever the item is.
                    Vector3 outOffset = outDir < 4 ? directionVectors[outDir] * SIZE : Vector3.zero;
                    Vector3 inOffset = inDir >= 0 && inDir < 4 ? directionVectors[inDir] * SIZE : Vector3.zero;
                    seq.Append(itemTransform.DOMove(from.transform.position + outOffset, 0.15f));
                    seq.AppendCallback(() => itemTransform.position = transform.position - inOffset);
                }
                seq.Append(itemTransform.DOMove(transform.position, 0.3f));
                seq.OnComplete(() =>
                {
                    item.tweening = false;
                    item.OnMoveFinished();
                });
            }
        }

        public int CompareTo(Square other)
        {
            // Sorts in reading order, by row and then by column, so the top-left cell comes first.
            if (row != other.row)
            {
                return row.CompareTo(other.row);
            }
            return col.CompareTo(other.col);
        }
    }
}
