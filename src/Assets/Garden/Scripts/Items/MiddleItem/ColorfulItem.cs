/*
 * A middle-layer item that, when crushed internally, asks the level for a SAME_COLOR elimination
 * from its square, centred on the crushing item's square when one is given. SwitchWithItem handles
 * a swap when this item's kinds is 0. Against a MatchItem of kinds 1, 2 or 3, it collects the
 * squares of that colour, crushes itself and plays the colorful effect; the effect's callback
 * turns eligible items into stripes or bombs and then crushes the list in sequence. Against a
 * kinds 0 ColorfulItem, it crushes every square. CheckSwitchWithItem returns true for exactly the
 * cases SwitchWithItem acts on.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace FruitGarden
{
    public class ColorfulItem : MiddleItem
    {
        public ColorfulItem()
            : base()
        {
        }

        public override bool OnInternalCrush(CrashType type, Item crushItem = null)
        {
            // The colour wipe runs only when the base crush reports success, which under its life
            // logic means this item was refreshed or destroyed.
            bool crush = base.OnInternalCrush(type, crushItem);
            if (crush)
            {
                Square centerSquare = null;
                // crushItem is optional; when it is absent, null is passed as the centre.
                if (crushItem != null)
                {
                    centerSquare = crushItem.square;
                }
                LevelManager.Instance.SpecialEliminate(this.square, EliminateType.SAME_COLOR, centerSquare);
            }
            return crush;
        }

        public virtual void SwitchWithItem(MiddleItem item)
        {
            if (item == null)
            {
                return;
            }
            if (this.kinds == 0)
            {
                if (item is MatchItem)
                {
                    MatchItem matchItem = item as MatchItem;
                    if (matchItem.kinds == 1 || matchItem.kinds == 2)
                    {
                        // The square list is captured before the effect plays, so the callback
                        // works on the squares that held this colour at swap time.
                        List<Square> squarelist = LevelManager.Instance.GetSquareByColor(matchItem.color);
                        this.square.OnInternalCrash(CrashType.COLORFUL, null);
                        EffectManager.Instance.PlayColorfulEffect(this.square, squarelist, delegate
                        {
                            foreach (Square square in squarelist)
                            {
                                // Only live items with data id 0 or 15 are replaced. Squares
                                // emptied or already destroying during the effect are skipped, but
                                // they stay in the list passed on below.
                                if (square != null && square.MiddleItem != null && !square.MiddleItem.destroying && (square.MiddleItem.baseData.id == 0 || square.MiddleItem.baseData.id == 15))
                                {
                                    // Range(0, 2) with ints excludes 2, so horizontal and vertical
                                    // stripes are equally likely.
                                    int idDir = UnityEngine.Random.Range(0, 2);
                                    Item newItem = null;
                                    if (idDir == 0)
                                    {
                                        newItem = ItemFactory.Instance.CreateItem(new BaseItemData((int)ItemType.STRIPE_H, matchItem.color, 1));
                                    }
                                    else
                                    {
                                        newItem = ItemFactory.Instance.CreateItem(new BaseItemData((int)ItemType.STRIPE_V, matchItem.color, 1));
                                    }
                                    square.AddItem(newItem);
                                    newItem.PlayAnimation("ChangeToStripe", null, null);
                                }
                            }
                            // Crushing starts only after all conversions, with 0.25 passed to the
                            // level's sequenced crush.
                            LevelManager.Instance.ShunXuInternalCrashItem(squarelist, 0.25f);
                        });
                    }
                    else if (matchItem.kinds == 3)
                    {
                        List<Square> squarelist = LevelManager.Instance.GetSquareByColor(matchItem.color);
                        this.square.OnInternalCrash(CrashType.COLORFUL, null);
                        EffectManager.Instance.PlayColorfulEffect(this.square, squarelist, delegate
                        {
                            foreach (Square square in squarelist)
                            {
                                if (square != null && square.MiddleItem != null && !square.MiddleItem.destroying && (square.MiddleItem.baseData.id == 0 || square.MiddleItem.baseData.id == 15))
                                {
                                    // Same flow as the stripe case, but every eligible item
                                    // becomes a bomb of the partner's colour and plays
                                    // ChangeToSudoku.
                                    Item newItem = ItemFactory.Instance.CreateItem(new BaseItemData((int)ItemType.BOMB, matchItem.color, 1));
                                    square.AddItem(newItem);
                                    newItem.PlayAnimation("ChangeToSudoku", null, null);
                                }
                            }
                            LevelManager.Instance.ShunXuInternalCrashItem(squarelist, 0.25f);
                        });
                    }
                    else if (matchItem.kinds == 0 || matchItem.baseData.id == 16 || matchItem.baseData.id == 15 || matchItem.baseData.id == 17)
                    {
                        // For a kinds 0 partner or one of the listed ids, only this square is
                        // crushed, and the partner is passed along instead of null.
                        this.square.OnInternalCrash(CrashType.COLORFUL, matchItem);
                    }
                }
                else if (item is ColorfulItem)
                {
                    ColorfulItem colorfulItem = item as ColorfulItem;
                    if (colorfulItem.kinds == 0)
                    {
                        // Two colourful items swapped together crush every square on the board.
                        List<Square> squareList = LevelManager.Instance.GetAllSquares();
                        foreach (Square square in squareList)
                        {
                            square.OnInternalCrash(CrashType.COLORFUL, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A pure predicate that mirrors SwitchWithItem's branches, so callers can test a swap
        /// without triggering it. A null item or a kinds other than 0 gives false here and no
        /// action there.
        /// </summary>
        public virtual bool CheckSwitchWithItem(MiddleItem item)
        {
            if (item == null)
            {
                return false;
            }
            if (this.kinds == 0)
            {
                if (item is MatchItem)
                {
                    MatchItem matchItem = item as MatchItem;
                    if (matchItem.kinds == 1 || matchItem.kinds == 2)
                    {
                        return true;
                    }

                    if (matchItem.kinds == 3)
                    {
                        return true;
                    }

                    if (matchItem.kinds == 0 || matchItem.baseData.id == 16 || matchItem.baseData.id == 15 || matchItem.baseData.id == 17)
                    {
                        return true;
                    }
                }
                else if (item is ColorfulItem)
                {
                    ColorfulItem colorfulItem = item as ColorfulItem;
                    if (colorfulItem.kinds == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
