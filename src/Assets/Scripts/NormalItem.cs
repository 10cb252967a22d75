/*
 * A plain board item that can be switched, strengthened and can fall. The strengthen flag and
 * sprite are stored with no side effects, and typeName reads _typeName and ignores writes. Destroy
 * sets destroying before destroying the GameObject, so repeated calls act only once and
 * Square.Alive stops counting the item at once.
 */
using UnityEngine;

namespace FruitGarden
{
    public class NormalItem : Item, ISwitchableElement, IStrengthenableElement, IFallableElement
    {
        private bool _isStrengthen;


        /// <summary>
        /// 强化的Sprite
        /// </summary>
        public Sprite StrengthSprite { get; set; }

        /// <summary>
        /// 是否被强化
        /// </summary>
        public bool IsStrengthen
        {
            get { return _isStrengthen; }

            set
            {
                _isStrengthen = value;
            }
        }

        protected override string typeName
        {
            get
            {
                return _typeName;
            }

            set
            {
            }
        }

        public override void Destroy()
        {
            if (this.destroying)
            {
                return;
            }
            this.destroying = true;
            UnityEngine.Object.Destroy(base.gameObject);
        }

        void Start()
        {
        }

        void Update()
        {
        }

        public virtual void OnMatching()
        {

        }
    }
}
