/*
 * A bottom-layer item whose sprite follows its remaining life through itemSprites[life - 1], so
 * life 1 shows the first sprite; destruction is left to BottomItem.
 */
using UnityEngine;

namespace FruitGarden
{
    public class FloorItem : BottomItem
    {
        public FloorItem()
            : base()
        {
        }

        public override void Refresh()
        {
            this.itemRender.sprite = this.itemSprites[this.life - 1];
        }

        public override void Destroy()
        {
            if (this.destroying)
            {
                return;
            }
            base.Destroy();
        }
    }
}
