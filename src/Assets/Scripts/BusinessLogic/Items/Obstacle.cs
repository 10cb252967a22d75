/*
 * Middle-slot obstacles that lose life when crushed and, for virus kinds, spread across the board.
 * Both crush entry points share one handler. The listed obstacle ids lose one life per hit
 * (pineapples at two or more lives only from stripe, sudoku and hammer crash types), refresh their
 * sprite by life, and destroy themselves with a particle effect at zero. OnUpdate drives virus
 * growth, which places at most one new virus per call onto a neighbouring fruit. OnMoveFinished
 * destroys balloons and boxes that reach an exit.
 */
using UnityEngine;
using System.Collections.Generic;
using DuloGames.UI;
using LuaFramework;
using System;

namespace FruitGarden
{
    public class Obstacle : MiddleItem
    {

        public override bool OnInternalCrush(CrashType type, Item crushItem = null )
        {
            return OnExternalCrush(type, crushItem);

        }

        public override bool OnExternalCrush(CrashType type, Item crushItem = null)
        {
            bool didAction = false;
            switch (baseData.id)
            {
                case (int)ItemType.TAFFY_1:
                case (int)ItemType.TAFFY_2:
                case (int)ItemType.ICE:
                case (int)ItemType.ICE_SQUARE:
                case (int)ItemType.PINEAPPLE:
                    // An obstacle already at zero life that is not being destroyed is finished off
                    // without a further decrement.
                    if (!destroying && life <= 0)
                    {
                        life = 0;
                        didAction = true;
                    }
                    else if (baseData.id == (int)ItemType.PINEAPPLE && life >= 2)
                    {
                        // Example: a pineapple with 3 lives hit by a plain match crash stays at 3
                        // and the method returns false; a STRIPE hit drops it to 2. Once at 1
                        // life, any crash type reaches the final else branch.
                        if (type == CrashType.STRIPE || type == CrashType.SUDOKU || type == CrashType.STRIPE_AND_STRIPE || type == CrashType.STRIPE_AND_SUDOKU || type == CrashType.SUDOKU_AND_SUDOKU || type == CrashType.HAMMER )
                        {
                            life--;
                            didAction = true;
                        }
                    }
                    else
                    {
                        life--;
                        didAction = true;
                    }
                    if (didAction)
                    {
                        if (life == 0)
                        {
                            //瘟疫病毒
                            if (kinds == (int)SpecialItemType.Virus)
                            {
                                // Any successful hit on a virus clears the level's grow flag,
                                // which UpdateVirus checks before spreading.
                                LevelManager.Instance.SetVirusGrowFlag(false);
                            }
                            
                            GlobalDelegate.OnItemInterCrash(this);
                            Destroy();
                            //同步数据
                            baseData.hp = life;
                            EffectManager.Instance.PlayParticle(baseData, transform.position);
                            return true;
                        }
                        else if (life > 0)
                        {
                            if (kinds == (int)SpecialItemType.Virus)
                            {
                                LevelManager.Instance.SetVirusGrowFlag(false);
                            }
                            GlobalDelegate.OnItemInterCrash(this);
                            Refresh();
                            //同步数据
                            baseData.hp = life;
                            EffectManager.Instance.PlayParticle(baseData, transform.position);
                            return true;
                        }
                    }
                    break;
                default:
                    break;
            }

            return false;
        }

        public override void Refresh()
        {
            // Life selects the sprite, with life 1 showing itemSprites[0]; a life outside 1 to the
            // sprite count leaves the current sprite unchanged.
            if (life >= 1 && life <= itemSprites.Length)
            {
                itemRender.sprite = itemSprites[life - 1];                          
            }
            
        }

        //用于特殊更新操作
        public override void OnUpdate()
        {
            //瘟疫病毒
            if (kinds == (int)SpecialItemType.Virus)
            {
                UpdateVirus();
            }
        }

        //当物体发生移动后，出现变化的操作
        public override void OnMoveFinished()
        {
            // Only balloon and box kinds are removed on reaching an exit square.
            if (kinds == (int)SpecialItemType.Balloon || kinds == (int)SpecialItemType.Box)
            {
                //如果(熊)处于出口位置，马上消除
                if (LevelManager.Instance.CheckOnTheExit(square))
                {
                    Destroy();
                }
            }
        }


        #region 瘟疫病毒

        public void UpdateVirus()
        {
            // Growth is skipped for as long as a hit has cleared the level's grow flag.
            if (!LevelManager.Instance.GetVirusGrowFlag())
            {
                return;
            }
            // A virus whose flag is down only raises it and returns; it spreads on a later call.
            if (!updateFlag)
            {
                updateFlag = true;
                return;
            }
            List<Item> currentList = LevelManager.Instance.GetAllItemByID(baseData.id);
            //设置所有病毒为未更新状态
            foreach (var item in currentList)
            {
                // Resetting every virus's flag means that the next virus to run UpdateVirus in
                // this pass only raises its own flag, so one call spreads at most once.
                item.updateFlag = false;
            }

            updateFlag = true;
            //随机选择不是障碍的四邻
            bool hasGrow = false;
            // Picks random viruses until one can grow. A virus with no valid neighbour is dropped
            // from the candidate list, so the loop ends after a growth or once every virus has
            // been tried.
            while (!hasGrow && currentList.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, currentList.Count);
                Item it = currentList[index];
                List<Square> sqrList = LevelManager.Instance.GetNeighbors(it.square);
                while (sqrList.Count > 0)
                {
                    int selectIndex = UnityEngine.Random.Range(0, sqrList.Count);
                    Square selectSquare = sqrList[selectIndex];
                    // A neighbour qualifies only if its middle item is FRUIT and nothing covers
                    // it.
                    if (selectSquare != null && selectSquare.MiddleItem != null && selectSquare.CoverItem == null && selectSquare.MiddleItem.baseData.id == (int)ItemType.FRUIT)
                    {
                        hasGrow = true;
                    }

                    if (hasGrow)
                    {

                        // The new virus is created from this virus's data with hp set to 1.
                        BaseItemData bd = baseData;
                        bd.hp = 1;
                        Item newVirus = ItemFactory.Instance.CreateItem(bd);
                        newVirus.updateFlag = false;
                        selectSquare.AddItem(newVirus);
                        newVirus.PlayAnimation("ChangeToVirus");
                        AppFacade.Instance.GetManager<SoundManager>("SoundManager").Play("Sounds/sound_create_chocolate", Vector3.zero, 1f);
                        break;
                    }
                    // Each neighbour that was checked is removed so that it is not drawn again.
                    sqrList.Remove(selectSquare);
                }
                if (!hasGrow)
                {
                    currentList.Remove(it);
                }
            }
        }

        #endregion


    }
}
