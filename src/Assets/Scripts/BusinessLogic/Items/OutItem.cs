/*
 * Items kept in a square's OutItems array rather than its middle slot, drawn with one of two
 * sprites, flipped by direction. Destroy shrinks the item to zero over DESTROY_TIME and then
 * clears its array entry. SetItemData keeps the data cast to OutItemData for Refresh to read.
 */
using DG.Tweening;
using UnityEngine;

namespace FruitGarden
{
    public class OutItem : Item
    {
        public OutItemData outData;

        public bool canLock;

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
            // After the shrink, the array is searched by reference, and the slot is cleared only
            // if the item is still there.
            this.transform.DOScale(Vector3.zero, Item.DESTROY_TIME).OnComplete(delegate {
                int index = System.Array.IndexOf(this.square.OutItems, this);
                if (index >= 0)
                {
                    this.square.OutItems[index] = null;
                }
                this.destroying = false;
                UnityEngine.Object.Destroy(base.gameObject);
            });
        }

        public override void SetItemData(BaseItemData baseData)
        {
            base.SetItemData(baseData);
            // Throws InvalidCastException unless the data passed is an OutItemData.
            outData = (OutItemData)baseData;
        }

        public virtual void OnInternalAcross(Item item)
        {

        }

        public virtual void OnExternalAcross(Item item)
        {

        }


        /// <summary>
        /// 刷新生成卡通角色
        /// </summary>
        public override void Refresh()
        {
            // Direction 0 shows itemSprites[1] unflipped, 1 shows it flipped vertically, 2 shows
            // itemSprites[0] unflipped and 3 shows it flipped horizontally; any other value leaves
            // the renderer unchanged.
            if (outData.direction == 0)
            {
                itemRender.flipX = false;
                itemRender.flipY = false;
                itemRender.sprite = itemSprites[1];
            }
            else if (outData.direction == 1)
            {
                itemRender.flipX = false;
                itemRender.flipY = true;
                itemRender.sprite = itemSprites[1];
            }
            else if (outData.direction == 2)
            {
                itemRender.flipX = false;
                itemRender.flipY = false;
                itemRender.sprite = itemSprites[0];
            }
            else if (outData.direction == 3)
            {
                itemRender.flipX = true;
                itemRender.flipY = false;
                itemRender.sprite = itemSprites[0];
            }
        }
    }
}
