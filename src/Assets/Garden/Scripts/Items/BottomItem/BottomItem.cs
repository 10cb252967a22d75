/*
 * A board item for a square's bottom layer whose destroy shrinks it to nothing and then detaches
 * it from its square.
 */
using System;
using DG.Tweening;
using UnityEngine;



namespace FruitGarden
{
    public class BottomItem : Item
    {
        public BottomItem()
            : base()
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

        public override void Destroy()
        {
            // The destroying flag turns repeat calls during the shrink tween into no-ops, so the
            // message and the tween fire once per item.
            if (this.destroying)
            {
                return;
            }
            this.destroying = true;
            LevelManager.Instance.GameState = GameState.DESTROYING;
            AppFacade.Instance.SendMessageCommand("ItemDestroy", 
                this);
            this.transform.DOScale(Vector3.zero, Item.DESTROY_TIME).OnComplete(delegate {
                // Clear the slot only if it still points here, because another item may have been
                // placed in the square's bottom slot during the tween.
                if (this.square.BottomItem == this)
                {
                    this.square.BottomItem = null;
                }
                this.destroying = false;
                UnityEngine.Object.Destroy(base.gameObject);
            });
        }
    }
}
