/*
 * Base behaviour for items in a square's middle slot: falling, swapping, hint bouncing and delayed
 * destruction. Board links change first and animation follows. FallTo moves the item to its target
 * square at once and records a FallInfo; FallAtPath later tweens along the recorded steps and
 * raises the static OnBeginFall and OnEndFall events around the motion. SwitchTo and ReSwitchTo
 * tween toward a neighbour and, on completion, swap both items' square references through
 * LevelManager. Destroy hides the object at once and removes it from its square after
 * DESTROY_TIME.
 */
using DG.Tweening;
using LuaFramework;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FruitGarden
{
    public class MiddleItem : Item
    {
        /// <summary>
        /// Static, so a single listener receives fall events from every middle item.
        /// </summary>
        public static MiddleItemStateEvent OnBeginFall
        {
            get { return m_OnBeginFall; }
        }

        public static MiddleItemStateEvent OnEndFall
        {
            get { return m_OnEndFall; }
        }

        #region member

        /// <summary>
        /// 下落记录
        /// </summary>
        private List<FallInfo> _fallPath;
        private List<Vector3> _v3FallPath;
        /// <summary>
        /// 声音管理
        /// </summary>
        private SoundManager soundMgr;
        protected static string SOUND_FALL = "Sounds/sound_throw";

        #region event

        protected static MiddleItemStateEvent m_OnBeginFall = new MiddleItemStateEvent();
        protected static MiddleItemStateEvent m_OnEndFall = new MiddleItemStateEvent();


        #endregion

        /// <summary>
        /// 可下落
        /// </summary>
        public bool canFall;
        /// <summary>
        /// 下落中
        /// </summary>
        public bool isFalling;
        /// <summary>
        /// 可交换
        /// </summary>
        public bool CanSwitch;
        /// <summary>
        /// 交换中
        /// </summary>
        public bool isSwitching;
        /// <summary>
        /// 忙碌中
        /// </summary>
        public bool busy;
        /// <summary>
        /// 新生成
        /// </summary>
        public bool newGen;

        #endregion

        #region base mothed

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

        protected virtual void Awake()
        {
            soundMgr = AppFacade.Instance.GetManager<SoundManager>("SoundManager");
            base.Awake();
            _fallPath = new List<FallInfo>();
            _v3FallPath = new List<Vector3>();
            // A looping punch-scale hint tween. Auto-kill is off so that ShowTips can restart it
            // any number of times; it starts paused with a 2-second delay.
            tipsTween = transform.DOPunchScale(Vector3.one * 0.08f, 4, 2, 0.01f);
            tipsTween.SetAutoKill(false);
            tipsTween.SetLoops(-1);
            tipsTween.SetDelay(2);
            tipsTween.SetEase(Ease.Linear);
            tipsTween.Pause();
        }

        void Update()
        {

        }

        #endregion

        #region virtual mothed

        /// <summary>
        /// 不可消除交换
        /// </summary>
        /// <returns></returns>
        public virtual bool CanNoMoreMatchSwitch()
        {
            return baseData.id == 0 || baseData.id == (int)ItemType.HAPPY_DOG;
        }
        /// <summary>
        /// 特殊的
        /// </summary>
        /// <returns></returns>
        public virtual bool IsSpecial()
        {
            return baseData.id == (int)ItemType.FRUIT || baseData.id == (int)ItemType.HAPPY_DOG || 
                baseData.id == (int)ItemType.PULLER || baseData.id == (int)ItemType.JELLY;
        }
        /// <summary>
        /// 普通的
        /// </summary>
        /// <returns></returns>
        public virtual bool IsNormal()
        {
            // Everything except FRUIT counts as normal, so HAPPY_DOG, PULLER and JELLY are both
            // normal and special here.
            return baseData.id != (int)ItemType.FRUIT;
        }

        /// <summary>
        /// 下落
        /// </summary>
        /// <param name="target"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public virtual bool FallTo(Square target, FallInfo info)
        {
            // Refused while busy. busy is set below and not cleared anywhere in this class, so
            // other code must reset it before another FallTo succeeds.
            if (target == null || busy)
            {
                return false;
            }

            busy = true;
            // The old square is emptied and the new one filled immediately, well before the item
            // visibly arrives there.
            square.MiddleItem = null;
            square = target;
            target.MiddleItem = this;
            _fallPath.Add(info);

            return true;
        }

        public virtual void OnFalling()
        {

        }

        /// <summary>
        /// 下坠结束
        /// </summary>
        protected virtual void OnFallFinished()
        {
            isFalling = false;
            if (!isFalling)
            {
                m_OnEndFall.Invoke(this);
            }

            // A small landing bounce: up 0.04 over 0.1 s, back over 0.1 s, after a 0.025 s delay.
            float y = transform.position.y;
            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOMoveY(y + 0.04f, 0.1f));
            seq.Append(transform.DOMoveY(y, 0.1f));
            seq.SetDelay(0.025f).Play();

            // Lets subclasses react to the new square; Obstacle, for example, destroys balloons
            // and boxes that land on an exit.
            OnMoveFinished();
            // Clearing the recorded path means the next FallAtPath with no argument starts from
            // fresh steps.
            _fallPath.Clear();
        }
        #endregion

        #region mothed

        //物件交换
        public virtual void SwitchTo(Square target, bool callOnComplete)
        {
            if (target == null)
                return;

            float speed = 0.3f;
            isSwitching = true;
            LevelManager.Instance.GameState = GameState.SWITCHING;
            Tweener tw = transform.DOMove(target.transform.localPosition, speed);
            if (callOnComplete)
            {
                // Only the call made with callOnComplete true swaps board links, and it swaps both
                // items; a second true call for the partner would swap them back.
                tw.OnComplete(() =>
                {
                    int srcRow = square.row;
                    int tarRow = target.row;
                    int srcCol = square.col;
                    int tarCol = target.col;

                    Square srcSquare = LevelManager.Instance.GetSquare(srcRow, srcCol);
                    Square tarSquare = LevelManager.Instance.GetSquare(tarRow, tarCol);

                    square = tarSquare;
                    // The partner's square is set while target.MiddleItem still refers to the
                    // partner; after the slot swap below, it would refer to this item.
                    target.MiddleItem.square = srcSquare;
                    MiddleItem middle = srcSquare.MiddleItem;
                    srcSquare.MiddleItem = tarSquare.MiddleItem;
                    tarSquare.MiddleItem = middle;
                    isSwitching = false;

                    // Match checking starts only after both squares hold their swapped items.
                    LevelManager.Instance.CheckSwitchType(srcSquare, tarSquare);
                });
            }
            else
            {
                // Without the callback, the flag drops at once while the move tween still plays.
                isSwitching = false;
            }
        }
        /// <summary>
        /// Performs the same link swap as the SwitchTo callback, but immediately, with no tween or
        /// game-state change; target must already hold a middle item.
        /// </summary>
        public void SwitchWithSquare(Square target)
        {
            int srcRow = square.row;
            int tarRow = target.row;
            int srcCol = square.col;
            int tarCol = target.col;

            Square srcSquare = LevelManager.Instance.GetSquare(srcRow, srcCol);
            Square tarSquare = LevelManager.Instance.GetSquare(tarRow, tarCol);

            square = tarSquare;
            target.MiddleItem.square = srcSquare;
            MiddleItem middle = srcSquare.MiddleItem;
            srcSquare.MiddleItem = tarSquare.MiddleItem;
            tarSquare.MiddleItem = middle;
        }

        #region 颠一颠

        /// <summary>
        /// Created in Awake; ShowTips restarts it and StopTips pauses it.
        /// </summary>
        private Tweener tipsTween;

        public void ShowTips()
        {
            tipsTween.Restart();
        }

        public void StopTips()
        {
            // Pausing can leave the item mid-punch, so the scale is restored first.
            transform.localScale = originalScale;
            tipsTween.Pause();
        }

        #endregion

        /// <summary>
        /// Mirrors SwitchTo but sets RESWITCHING, and its completion never calls CheckSwitchType.
        /// </summary>
        public virtual void ReSwitchTo(Square target, bool callOnComplete)
        {
            if (target == null)
                return;

            float Speed = 0.3f;
            isSwitching = true;
            LevelManager.Instance.GameState = GameState.RESWITCHING;
            Tweener tw = transform.DOMove(target.transform.localPosition, Speed);
            if (callOnComplete)
            {
                tw.OnComplete(() =>
                {
                    int srcRow = square.row;
                    int tarRow = target.row;
                    int srcCol = square.col;
                    int tarCol = target.col;

                    Square srcSquare = LevelManager.Instance.GetSquare(srcRow, srcCol);
                    Square tarSquare = LevelManager.Instance.GetSquare(tarRow, tarCol);

                    square = tarSquare;
                    target.MiddleItem.square = srcSquare;
                    MiddleItem middle = srcSquare.MiddleItem;
                    srcSquare.MiddleItem = tarSquare.MiddleItem;
                    tarSquare.MiddleItem = middle;
                    isSwitching = false;
                });
            }
            else
            {
                isSwitching = false;
            }
        }

        /// <summary>
        /// 沿着路径下落
        /// </summary>
        /// <param name="squareList"></param>
        public virtual void FallAtPath(List<FallInfo> squareList = null)
        {
            // Each FallInfo.Step is a 0.11 s time slot inserted at Step * speed, so Step 3 starts
            // at 0.33 s; infos that share a step play at the same time.
            float speed = 0.11f;

            if (squareList == null)
            {
                squareList = _fallPath;
            }

            if (squareList.Count <= 0)
            {
                return;
            }

            Sequence tweenSeq = DOTween.Sequence();
            for (int i = 0; i < squareList.Count; i++)
            {
                FallInfo info = squareList[i];

                // A door as the first step: a clone slides one square down out of the exit and is
                // destroyed, while the real item jumps to the slot above the door's target, so the
                // item appears to pass through.
                if (info.IsDoor && i == 0)
                {
                    Item temp = ItemFactory.Instance.CreateItem(baseData);
                    temp.transform.position = transform.position;
                    Tweener t = temp.transform.DOMove(temp.transform.position + Vector3.down * Square.SIZE, speed).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        Destroy(temp.gameObject);
                    });
                    transform.position = info.Target.GetUpPos();
                    tweenSeq.Insert(info.Step * speed, t);
                }

                Tweener tweener = transform.DOMove(info.Target.transform.position, speed);
                if (i + 1 < squareList.Count)
                {
                    FallInfo nextInfo = squareList[i + 1];
                    // For a later door, the same clone-and-jump happens when the preceding step's
                    // tween completes.
                    if (nextInfo.IsDoor)
                    {
                        tweener.OnComplete(() =>
                        {
                            Item temp = ItemFactory.Instance.CreateItem(baseData);
                            temp.transform.position = transform.position;
                            Tweener t = temp.transform.DOMove(temp.transform.position + Vector3.down * Square.SIZE, speed).SetEase(Ease.Linear).OnComplete(() =>
                            {
                                Destroy(temp.gameObject);
                            });
                            transform.position = nextInfo.Target.GetUpPos();
                            tweenSeq.Insert(nextInfo.Step * speed, t);
                        });
                    }
                }

                tweenSeq.Insert(info.Step * speed, tweener);
                tweener.SetEase(Ease.Linear);
            }
            // Runs after the last step, raising OnEndFall and clearing the recorded path.
            tweenSeq.AppendCallback(OnFallFinished);
            isFalling = true;
            //通知需要生成我
            m_OnBeginFall.Invoke(this);
            if (newGen)
            {
                // Freshly generated items wait 0.07 s per slot up to their first step; a first
                // Step of 2 gives a 0.21 s delay.
                tweenSeq.PrependInterval(0.07f * (squareList[0].Step + 1));
                newGen = false;
            }

            tweenSeq.Play();

        }





        public void AddPath(Square next, int step)
        {
            // Records a plain, non-door step for the next FallAtPath call without an argument.
            _fallPath.Add(new FallInfo(step, next, false));
        }

        public override void Destroy()
        {
            // A second call during the destroy delay does nothing.
            if (destroying)
            {
                return;
            }

            destroying = true;
            LevelManager.Instance.GameState = GameState.DESTROYING;
            
            //通知一个项目销毁
            AppFacade.Instance.SendMessageCommand("ItemDestroy", this);

            
            Sequence seq = DOTween.Sequence();
            
            seq.AppendInterval(DESTROY_TIME);
            seq.AppendCallback(() =>
            {
                // Another item may already occupy the square by now, so the slot is cleared only
                // if it still points to this item.
                if (square.MiddleItem == this)
                {
                    square.MiddleItem = null;
                }
                destroying = false;
                Destroy(gameObject);
            });
            // The object is hidden immediately; the GameObject itself is destroyed in the callback
            // after DESTROY_TIME.
            gameObject.SetActive(false);
            seq.Play();
        }

        #endregion

    }
}
