/*
 * Small data types shared by the item code. DoMoveData carries the push direction and strength for
 * the BE_BOOM_AWAY animation. ItemCrushEvent is the UnityEvent type of Item's static crush events.
 * FallInfo holds a fall's step and target square as read-only values. MiddleItemStateEvent is an
 * event type carrying a MiddleItem.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;


namespace FruitGarden
{
    public class DoMoveData
    {
        public Vector3 dir;
        public float strength;
        public DoMoveData()
        {

        }
    }

    public class ItemCrushEvent : UnityEvent<Item, CrashType>
    {
    }

    public class FallInfo
    {
        /// <summary>
        /// 格子之间间距
        /// </summary>
        private int step = 0;
        /// <summary>
        /// 下落结束时，块最终的位置
        /// </summary>
        private Square target = null;

        private bool isDoor = false;
        /// <summary>
        /// All fields are set once here and exposed read-only.
        /// </summary>
        public FallInfo(int step, Square target, bool IsDoor = false)
        {
            this.step = step;
            this.isDoor = IsDoor;
            this.target = target;
        }

        public int Step
        {
            get
            {
                return this.step;
            }
        }

        public Square Target
        {
            get
            {
                return this.target;
            }
        }

        /// <summary>
        /// 是否经过门
        /// </summary>
        public bool IsDoor
        {
            get
            {
                return this.isDoor;
            }
        }

        /// <summary>
        /// A FallInfo with no target square is inactive.
        /// </summary>
        public bool Active
        {
            get
            {
                return target != null;
            }
        }
    }

    /// <summary>
    /// 块type变化 MIDDLEITEM POWER ALL 3种变化
    /// </summary>
    public class MiddleItemStateEvent : UnityEvent<MiddleItem>
    {
    }
}
