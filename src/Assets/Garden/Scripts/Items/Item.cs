/*
 * Abstract base for every board piece, a MonoBehaviour on an object with a SpriteRenderer. Awake
 * caches the renderer and its sorting order and local scale, which SetOrder, ResetOrder and the
 * scale animations later return to. Damage flows through OnInternalCrush: it lowers life, raises
 * the static m_OnInterCrush event and the global delegate, and then calls the subclass's Destroy
 * or Refresh. OnExternalCrush does nothing unless overridden. PlayAnimation runs named DOTween
 * animations, marks the item as tweening until each one finishes, and for most of them sets the
 * level's game state to TWEENING.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

namespace FruitGarden
{
    public abstract class Item : MonoBehaviour
    {
        /// <summary>
        /// Length in seconds of the shrink tween that the Destroy overrides run.
        /// </summary>
        public static float DESTROY_TIME = 0.22f;

        /// <summary>
        /// Shared by all items; OnInternalCrush invokes it with the item and crash type on every
        /// call, before the life check.
        /// </summary>
        protected static ItemCrushEvent m_OnInterCrush = new ItemCrushEvent();

        protected static ItemCrushEvent m_OnExterCrush = new ItemCrushEvent();

        public int color;

        public int kinds;

        /// <summary>
        /// Remaining hits. OnInternalCrush destroys the item at 0, and several subclasses use life
        /// - 1 as a sprite index, so life has to stay at least 1 while the item is shown.
        /// </summary>
        public int life = 1;

        public int maxLife;

        /// <summary>
        /// Sorting order captured in Awake; ResetOrder restores it after SetOrder's relative
        /// changes.
        /// </summary>
        private int originalOrder;

        protected string _typeName = string.Empty;

        public Square square;

        public bool updateFlag;

        public Vector3 originalScale;

        public BaseItemData baseData;

        /// <summary>
        /// 避免生成出来又销毁
        /// </summary>
        public bool Genable = false;

        /// <summary>
        /// 块是否销毁
        /// </summary>
        public bool destroying;

        /// <summary>
        /// 块是否正在移动
        /// </summary>
        public bool tweening;

        protected SpriteRenderer itemRender;
        [SerializeField]
        public Sprite[] itemSprites;

        /// <summary>
        /// Subclasses back this with _typeName, and SetType is the public way to write it.
        /// </summary>
        protected abstract string typeName { get; set; }
        public static ItemCrushEvent OnInterCrush
        {
            get
            {
                return m_OnInterCrush;
            }
        }

        public static ItemCrushEvent OnExterCrush
        {
            get
            {
                return m_OnExterCrush;
            }
        }

        /// <summary>
        /// This must run before SetOrder, ResetOrder, Refresh overrides or any sprite access, since
        /// all of them use the itemRender cached here. originalScale is the target of the Show and
        /// stripe animations.
        /// </summary>
        protected virtual void Awake()
        {
            this.itemRender = base.GetComponent<SpriteRenderer>();
            this.destroying = false;
            this.updateFlag = true;
            originalOrder = this.itemRender.sortingOrder;
            originalScale = transform.localScale;
        }

        public virtual void SetItemMask()
        {
            this.itemRender.maskInteraction =
            SpriteMaskInteraction.VisibleInsideMask;
        }

        // Use this for initialization
        protected virtual void Start()
        {

        }

        public Sprite GetCurrentSprite()
        {
            return this.itemRender.sprite;
        }

        public virtual void SetItemData(BaseItemData baseData)
        {
            this.baseData = baseData;
        }

        public virtual void SetType(string name)
        {
            this.typeName = name;
        }

        /// <summary>
        /// 块外部消除，在matchitem
        /// </summary>
        /// <param name="type"></param>
        /// <param name="crushItem"></param>
        /// <returns></returns>
        public virtual bool OnExternalCrush(CrashType type, Item crushItem = null)
        {
            return false;
        }

        /// <summary>
        /// 块内部消除  
        /// </summary>
        /// <param name="type">消除类型 MATCH 特殊块等</param>
        /// <param name="crushItem">消除调用方法的type</param>
        /// <returns></returns>
        public virtual bool OnInternalCrush(CrashType type, Item crushItem = null)
        {
            // Example: life 2 becomes 1 and refreshes, and life 1 becomes 0 and destroys. If life
            // is already 0 or less and the item is not destroying, it is clamped to 0 so the
            // destroy branch runs again. While destroying, a life of 0 drops to -1 and the call
            // returns false.
            if (!destroying && life <= 0)
            {
                life = 0;
            }
            else
            {
                life--;
            }

            m_OnInterCrush.Invoke(this, type);
            if (life == 0)
            {
                GlobalDelegate.OnItemInterCrash(this);
                // BottomItem's and CoverItem's Destroy remove the object only when their shrink
                // tween completes, so baseData and transform remain usable below.
                this.Destroy();
                baseData.hp = this.life;
                EffectManager.Instance.PlayParticle(this.baseData, transform.position);
                return true;
            }
            else if (life > 0)
            {
                GlobalDelegate.OnItemInterCrash(this);
                Refresh();
                baseData.hp = this.life;
                EffectManager.Instance.PlayParticle(this.baseData, transform.position);
                return true;
            }
            return false;
        }

        public virtual void MoveToSquare(Square square)
        {
            // A 0.2 second bouncing move that changes neither tweening nor the game state.
            transform.DOMove(square.transform.localPosition, 0.2f).SetEase(Ease.OutBounce);
        }

        public abstract void Destroy();

        public virtual void OnUpdate()
        {

        }

        public virtual void OnMoveFinished()
        {

        }

        public virtual void Refresh()
        {

        }

        public virtual void PlayClearSound()
        {

        }

        public void SetOrder(int order)
        {
            // The change is relative: it adds to the current order, so two calls with 20 raise it
            // by 40 until ResetOrder.
            itemRender.sortingOrder += order;
        }

        public void ResetOrder()
        {
            itemRender.sortingOrder = originalOrder;
        }

        public virtual void PlayAnimation(string animName, Action action = null, object userdata = null)
        {
            // Shared completion: it clears tweening, then runs the caller's action if one was
            // given.
            TweenCallback callback = delegate ()
            {
                this.tweening = false;
                if (action != null)
                {
                    action();
                }
            };
            // Names are matched exactly and are case-sensitive. An unknown name starts nothing and
            // never calls action.
            if (animName == "ChangeToSudoku")
            {
                //item change
                this.tweening = true;
                LevelManager.Instance.GameState = GameState.TWEENING;
                this.transform.DOShakeScale(0.3f, 0.2f, 10, 90, true).OnComplete(callback);
                EffectManager.Instance.AddParticleAtTrans(EffectName.SYNTHETISE, transform);
            }
            else if (animName == "ChangeToStripe")
            {
                this.tweening = true;
                // The callback fires at the peak of the 1.25x pop, before the 0.51 second shrink
                // back, so tweening clears early. The rotation to -25 degrees and back runs in
                // parallel.
                this.transform.DOScale(originalScale * 1.25f, 0.3f).SetEase(Ease.OutExpo).OnComplete(delegate
                {
                    callback();
                    this.transform.DOScale(originalScale, 0.51f).SetEase(Ease.OutExpo);
                });
                this.transform.DORotate(Vector3.forward * -25f, 0.3f).SetEase(Ease.OutExpo).OnComplete(delegate ()
                {
                    this.transform.DORotate(Vector3.zero, 0.51f).SetEase(Ease.OutExpo);
                });
            }
            else if (animName == "ChangetoColorful")
            {
                this.tweening = true;
                LevelManager.Instance.GameState = GameState.TWEENING;
                this.transform.DOShakeScale(1f, 0.2f, 10, 90, true).OnComplete(callback);
                EffectManager.Instance.AddParticleAtTrans(EffectName.SYNTHETISE, transform);
            }
            else if (animName == "ChangeToVirus")
            {
                this.tweening = true;
                LevelManager.Instance.GameState = GameState.TWEENING;
                this.transform.DOShakeScale(0.5f, 0.2f, 10, 90, true).OnComplete(callback);
            }
            else if (animName == "MoveToUp")
            {
                this.tweening = true;
                LevelManager.Instance.GameState = GameState.TWEENING;
                // The MoveTo cases read their target positions from square, so square must be set.
                this.transform.DOMove(square.GetUpPos(), 0.3f).OnComplete(callback);
            }
            else if (animName == "MoveToDown")
            {
                this.tweening = true;
                LevelManager.Instance.GameState = GameState.TWEENING;
                this.transform.DOMove(square.GetBottomPos(), 0.3f).OnComplete(callback);
            }
            else if (animName == "MoveToLeft")
            {
                this.tweening = true;
                LevelManager.Instance.GameState = GameState.TWEENING;
                this.transform.DOMove(square.GetLeftPos(), 0.3f).OnComplete(callback);
            }
            else if (animName == "MoveToRight")
            {
                this.tweening = true;
                LevelManager.Instance.GameState = GameState.TWEENING;
                this.transform.DOMove(square.GetRightPos(), 0.3f).OnComplete(callback);
            }
            else if (animName == "MoveToSquare")
            {
                this.tweening = true;
                LevelManager.Instance.GameState = GameState.TWEENING;
                this.transform.DOMove(square.transform.position, 0.5f).SetDelay(0.15f).OnComplete(callback).SetEase(Ease.OutBack);
            }
            else if (animName == "Show")
            {
                this.tweening = true;
                // Show starts from zero scale, then grows to originalScale while adding a full
                // turn, both after a 0.2 second delay.
                this.transform.localScale = Vector3.zero;
                this.transform.DOScale(originalScale, 0.4f).OnComplete(callback).SetDelay(0.2f);
                this.transform.DORotate(Vector3.forward * 360, 0.4f, RotateMode.LocalAxisAdd).SetDelay(0.2f);
            }
            else if (animName == "BE_BOOM_AWAY")
            {
                this.tweening = true;
                // userdata must be a DoMoveData. The offset is dir * strength * 0.25 * 0.25, so
                // dir (1,0,0) with strength 4 pushes 0.25 units out in 0.15 seconds, then back in
                // 0.3 seconds.
                DoMoveData data = userdata as DoMoveData;
                Sequence seq = DOTween.Sequence();
                Vector3 dir = data.dir * data.strength * 0.25f;
                Vector3 oldpos = this.transform.position;
                seq.Append(this.transform.DOMove(oldpos + dir * 0.25f, 0.15f).SetEase(Ease.InOutExpo));
                seq.Append(this.transform.DOMove(oldpos, 0.3f).SetEase(Ease.InOutExpo));
                seq.OnComplete(callback);
                seq.Play();
            }
        }
    }
}
