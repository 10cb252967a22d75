/*
 * Bar is an OutItem with an integer Direction and two empty virtual hooks, OnInternalAcross and
 * OnExternalAcross, that take an Item so a subclass can supply behaviour. Its typeName reads and
 * writes the shared _typeName field.
 */
using UnityEngine;

namespace FruitGarden
{
    public class Bar : OutItem
    {

        public int Direction;
        // Use this for initialization
        void Start()
        {

        }

        protected override string typeName
        {
            get
            {
                return this._typeName;
            }

            set
            {
                this._typeName = value;
            }
        }

        /// <summary>
        /// 消除盒子内部
        /// </summary>
        /// <param name="item"></param>
        public virtual void OnInternalAcross(Item item)
        {
        }

        /// <summary>
        /// 消除盒子外部
        /// </summary>
        /// <param name="item"></param>
        public virtual void OnExternalAcross(Item item)
        {
        }
    }
}
