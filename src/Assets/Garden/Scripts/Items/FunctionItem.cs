/*
 * A middle-layer item that counts hits instead of breaking. Every crush, internal or external,
 * raises life by one, and passing maxLife wraps it back to 1. When the wrap happens and the data
 * id is 19, up to three random squares holding id 0 items each receive a new item that flies there
 * along a Bezier path. Both crush methods return false, and Refresh picks the sprite from life.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FruitGarden
{
    public class FunctionItem : MiddleItem
    {
        static System.Action dq;
        /// <summary>
        /// Number of items spawned on each wrap; fewer are made when the board holds fewer id 0
        /// items.
        /// </summary>
        int genCnt = 3;
        public FunctionItem() : base()
        {
        }

        public override bool OnInternalCrush(CrashType type, Item crushItem = null)
        {
            return OnExternalCrush(type, crushItem);
        }

        public override bool OnExternalCrush(CrashType type, Item crushItem = null)
        {
            int id = this.baseData.id;
            //不同特殊块的不同功能
            ++this.life;
            if (this.life > this.maxLife)
            {
                //种子大王功能
                if (id == 19)
                {
                    List<Item> spawnItems = new List<Item>();
                    List<Item> allBasicItems = LevelManager.Instance.GetAllItemByID(0);
                    // Removing each chosen entry keeps the targets distinct. For example, with 2
                    // candidates and genCnt 3, the loop stops after two.
                    for (int i = genCnt; i > 0 && allBasicItems.Count > 0; --i)
                    {
                        int index = Random.Range(0, allBasicItems.Count);
                        Square newSquare = allBasicItems[index].square;
                        allBasicItems.RemoveAt(index);
                        Item newItem = ItemFactory.Instance.CreateItem(new BaseItemData(0, 5, 1));
                        newItem.SetOrder(20);
                        LevelManager.Instance.SetTweenFlag(true);
                        LevelManager.Instance.GameState = GameState.TWEENING;

                        newItem.transform.position = this.transform.position;

                        BezierMove move = newItem.gameObject.AddComponent<BezierMove>();
                        move.Set(this.transform.position, newSquare.transform.position, 
                            1.1f,MoveType.Point2Point, 
                            delegate
                        {
                            //update position & add item
                            newSquare.AddItem(newItem);
                            newItem.ResetOrder();
                            GameObject.Destroy(newItem.gameObject.GetComponent<BezierMove>());
                            LevelManager.Instance.SetTweenFlag(false);
                        });
                        move.SetUpdate(delegate
                        {
                            // The flag is set again on every update, and the completion callback
                            // clears it after the item lands.
                            LevelManager.Instance.SetTweenFlag(true);
                        });
                        move.Play();
                    }
                }
                this.life = 1;
            }
            this.Refresh();
            return false;
        }

        public override void Refresh()
        {
            base.Refresh();
            this.itemRender.sprite = this.itemSprites[this.life - 1];
        }
    }
}
