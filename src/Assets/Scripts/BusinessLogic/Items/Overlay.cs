/*
 * Cover overlay whose sprite follows remaining life, with life 1 showing itemSprites[0].
 */
using UnityEngine;
using DuloGames.UI;

namespace FruitGarden
{
    public class Overlay : CoverItem
    {
        /// <summary>
        /// 用于刷新
        /// </summary>
        public override void Refresh()
        {
            itemRender.sprite = itemSprites[life - 1];
        }
    }
}
