/*
 * A square's cover-layer item that takes damage from external crushes only when its kinds is 1.
 * Each hit costs one life; the item refreshes while lives remain and destroys itself at zero.
 * Destroy shrinks it to nothing and then frees the square's CoverItem slot.
 */
using System;
using DG.Tweening;
using UnityEngine;


namespace FruitGarden
{
    public class CoverItem : Item
    {

        public bool CanLock = false;

        public CoverItem()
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
        
        public override bool OnExternalCrush(CrashType type, Item crushItem = null)
        {
            
            // Example: with life 2, the first hit gives 1, refreshes and returns true, and the
            // second gives 0, destroys and returns true. Other kinds, or a life already below 1,
            // return false.
            if (this.kinds == 1)
            {
                this.life--;
                if (this.life == 0)
                {
                    this.Destroy();
                    // Destroy only starts a tween, so this item still exists while hp, the
                    // external-crash delegate and the particle use it.
                    baseData.hp = this.life;
                    GlobalDelegate.OnItemExterCrash(this);
                    EffectManager.Instance.PlayParticle(baseData, transform.position);
                    return true;
                }
                else if (this.life > 0)
                {
                    this.Refresh();
                    baseData.hp = this.life;
                    GlobalDelegate.OnItemExterCrash(this);
                    EffectManager.Instance.PlayParticle(baseData, transform.position);
                    return true;
                }
            }
            return false;
        }

        public override void Destroy()
        {
            if (this.destroying)
            {
                return;
            }
            this.destroying = true;
            LevelManager.Instance.GameState = GameState.DESTROYING;
            AppFacade.Instance.SendMessageCommand("ItemDestroy", 
                this);
            this.transform.DOScale(Vector3.zero, Item.DESTROY_TIME).OnComplete(delegate {
                if (this.square.CoverItem == this)
                {
                    this.square.CoverItem = null;
                }
                this.destroying = false;
                UnityEngine.Object.Destroy(base.gameObject);
            });
        }
    }
}
