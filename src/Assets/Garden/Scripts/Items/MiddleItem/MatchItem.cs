/*
 * The ordinary matchable middle-layer item, whose sprite is chosen by color. On each OnUpdate, a
 * kinds 4 item tries random colours until one leaves fewer than three matches around its square,
 * then fades to it. Destroy runs the base destroy and then acts by kinds: it plays a particle,
 * requests a SINGLE_HORIZONTAL, SINGLE_VERTICAL or THREE_SUDOKU elimination, or calls Add5 for id
 * 16.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace FruitGarden
{
    public class MatchItem : MiddleItem
    {
        public MatchItem()
            : base()
        {
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (this.kinds == 4)
            {
                // Candidate colours are 0 to colorLimit - 1; for example, colorLimit 5 gives 0 to
                // 4.
                int colorLimit = LevelManager.Instance.data.colorLimit;
                List<int> colorList = new List<int>();
                for (int i = 0; i < colorLimit; i++)
                {
                    colorList.Add(i);
                }
                bool find = false;

                int cacheColor = this.color;
                while (colorList.Count > 0)
                {
                    int index = UnityEngine.Random.Range(0, colorList.Count);
                    this.color = colorList[index];
                    this.baseData.color = this.color;
                    // The colour is written before the test so FindMatchAround sees it. A colour
                    // that would form a match of three or more is dropped from the list, and
                    // another is drawn.
                    if (this.square.FindMatchAround(FindSeparating.NONE, 3).Count < 3)
                    {
                        find = true;
                        Sequence seq = DOTween.Sequence();
                        this.tweening = true;//动画播放期间不受外界影响
                        seq.Append(itemRender.DOFade(0.3f, 0.5f).SetEase(Ease.Linear));
                        // The sprite swaps at the faded midpoint, and tweening is already cleared
                        // here, before the fade back in.
                        seq.AppendCallback(delegate
                        {
                            this.Refresh();
                            this.tweening = false;
                        });
                        seq.Append(itemRender.DOFade(1f, 0.8f).SetEase(Ease.Linear));
                        seq.AppendCallback(delegate
                        {
                            this.tweening = false;
                        });
                        seq.Play();
                        break;
                    }
                    colorList.Remove(this.color);
                }
                // If every colour makes a match, the original colour is restored and nothing
                // animates.
                if (!find)
                {
                    this.color = cacheColor;
                    this.baseData.color = cacheColor;
                }
            }
        }

        public override void Refresh()
        {
            // color is the sprite index, so itemSprites needs at least colorLimit entries.
            this.itemRender.sprite = this.itemSprites[this.color];
        }

        public override bool OnInternalCrush(CrashType type, Item crushItem = null)
        {
            // crushItem is not forwarded, so the base sees null.
            return base.OnInternalCrush(type);
        }

        public override void Destroy()
        {
            if (this.destroying)
            {
                return;
            }
            base.Destroy();
            if (this.kinds == 0)
            {
                EffectManager.Instance.PlayParticle(this.baseData, transform.position);
            }
            else if (this.kinds == 1)
            {
                LevelManager.Instance.SpecialEliminate(this.square, EliminateType.SINGLE_HORIZONTAL);
            }
            else if (this.kinds == 2)
            {
                LevelManager.Instance.SpecialEliminate(this.square, EliminateType.SINGLE_VERTICAL);
            }
            else if (this.kinds == 3)
            {
                LevelManager.Instance.SpecialEliminate(this.square, EliminateType.THREE_SUDOKU);
            }
            else if (this.kinds == 4)
            {

            }
            else
            {
                if (this.baseData.id == 16)
                {
                    LevelManager.Instance.Add5();
                }
            }
        }
    }
}
