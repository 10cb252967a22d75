/*
 * Match item that also shows a remaining count: SetItemData turns the data's hp into that count,
 * then forces life and hp to 1.
 */
using UnityEngine;
using DuloGames.UI;

namespace FruitGarden
{
    public class RemainItem : MatchItem
    {

        /// <summary>
        /// 额度次数
        /// </summary>
        public RemainData remainData;

        public SpriteRenderer remainRenderer;

        public Sprite[] remainSprite;

        public override void Refresh()
        {
            itemRender.sprite = itemSprites[color];
            remainRenderer.sprite = remainSprite[remainData.remain];
        }

        public override void OnUpdate()
        {
            if (baseData.id == (int)ItemType.JELLY)
            {
                // For JELLY, each OnUpdate lowers the count. With a count of 2, the next update
                // shows remainSprite[1]; once the count drops below zero, no refresh happens.
                remainData.remain--;
                if (remainData.remain >= 0)
                {
                    Refresh();
                }
            }
        }

        public override void SetItemData(BaseItemData baseData)
        {
            base.SetItemData(baseData);
            remainData = new RemainData(baseData.hp, baseData.id, baseData.color);
            life = 1;
            baseData.hp = 1;
        }
    }
}
