/*
 * Drives the in-match HUD: score board, moves counter, collection targets, star progress and the
 * three prop buttons. Awake looks up each child widget once by path, registers for the named
 * messages and ends with ReSetPage. Active also calls ReSetPage, then slides the score board and
 * banner back into place. After that the page changes only through messages handled in OnMessage
 * and through button clicks. Prop clicks only ask PropManager for a new state; the page updates
 * its usingProp flag and mask when PROP_USING_STATE_CHANGE comes back, and LevelManager supplies
 * level data and live game data.
 */
using UnityEngine;
using DG.Tweening;
using FruitGarden;
using LuaFramework;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

namespace PribeZa.UI
{
    public class GamePlayPage : TTUIPage
    {
        /// <summary>
        /// Upper limit for the score bar fill amount; the computed fill is clamped to it.
        /// </summary>
        private float Max_Value = 1f;


        private GameObject collectTarget;
        private RectTransform canvasRect;
        private RectTransform collectRoot;
        private Transform Root;
        /// <summary>
        /// Parallel per-slot arrays for up to four collection targets, filled from the children of
        /// ScoreBoard/Collect in Awake, so slot i in every array is the same target.
        /// </summary>
        private RectTransform[] m_TargetTrans = new RectTransform[4];
        private Animation[] m_TargetAnim = new Animation[4];
        private Text[] m_TargetText = new Text[4];
        private Image[] m_TargetRight = new Image[4];
        private GameObject[] m_StarsObjs = new GameObject[3];
        private Color oriMoveColor;
        private TimerManager       timerMgr;
        private TimerEvent         timeEvent;

		private Text LevelNum;
        private GameObject hammer_add, cross_add, colorful_add;
        private GameObject hammer_lock, cross_lock, colorful_lock;
        private GameObject bannerMask, boardMask;
        private GameObject maskPanel;
        private Transform buttonsRoot;

        private RectTransform scoreBoard, banner;
        private Text hammer_text, cross_text, colorful_text;
        /// <summary>
        /// Displayed remaining count per target slot. It is set from the level data on reset and
        /// decremented only when a flying sprite lands, so it lags behind gameData.targetCount
        /// while sprites are in flight.
        /// </summary>
        private int[] targetCount = new int[4];
        /// <summary>
        /// One flag per star, so each star's reveal animation runs at most once between resets.
        /// </summary>
        private bool[] starsDone;
        private RectTransform[] effectStars;

        private Vector2 scoreOriginal, bannerOriginal;

        private GameObject[] effect_stars;

        private SoundManager soundMgr;
        /// <summary>
        /// Public and set only by SetUsingProp. OnPauseClick reads it to refuse pausing while a
        /// prop is in use.
        /// </summary>
        public bool usingProp = false;

        private Text m_MoveText;
        private Text m_ScoreText;
        private Image m_ScoreBar;
        private Button btn_pause;
        private Button btn_hammer;
        private Button btn_cross;
        private Button btn_colorful;

        // message command
        private string[] m_MessageList = new string[]
            {
                "ItemDestroy",
                "UPDATE_SCORE",
                "UPDATE_MOVES",
                "PropCountChange",
                "PROP_USING_STATE_CHANGE",
                "ON_BACK_PRESS",
                "GUIDE_STATE_CHANGED",
            };

        Dictionary<int, List<BezierMove>> collectMap;

        public GamePlayPage()
            : base(UIType.Normal, UIMode.HideOther, UICollider.None)
        {

        }

        public override void Awake(GameObject go)
        {
            // Registration happens first, so messages are routed here from the start of the page's
            // life.
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
            scoreBoard = transform.Find("ScoreBoard") as RectTransform;
            banner = transform.Find("Banner") as RectTransform;
            // Positions are captured before any tween runs, because Active snaps both panels
            // off-position and tweens back to these values.
            scoreOriginal = scoreBoard.anchoredPosition;
            bannerOriginal = banner.anchoredPosition;
            LevelNum = transform.Find("ScoreBoard/LevelNum").GetComponent<Text>();

            collectMap = new Dictionary<int, List<BezierMove>>();
            timerMgr                = AppFacade.Instance.GetManager<TimerManager>("TimeManager");
            collectTarget = Resources.Load<GameObject>("Prefabs/CollectTarget");
            Root = transform.Find("Root").transform;
            canvasRect = TTUIRoot.Instance.Canvas.transform as RectTransform;
            btn_pause = transform.Find("ScoreBoard/Button-Pause").GetComponent<Button>();
            btn_pause.onClick.AddListener(OnPauseClick);


            btn_hammer = transform.Find("Banner/Button-hammer").GetComponent<Button>();
            btn_cross = transform.Find("Banner/Button-cross").GetComponent<Button>();
            btn_colorful = transform.Find("Banner/Button-colorful").GetComponent<Button>();

            btn_hammer.onClick.AddListener(OnHammerClick);
            btn_colorful.onClick.AddListener(OnColorClick);
            btn_cross.onClick.AddListener(OnCrossClick);

            soundMgr = AppFacade.Instance.GetManager<SoundManager>("SoundManager");

            collectRoot = transform.Find("ScoreBoard/Collect") as RectTransform;

            // Each child of the Collect node fills one of the four target slots in order, so slot
            // indices match target indices in the level's targetList.
            for (int i = 0; i < collectRoot.childCount; i++)
            {
                m_TargetTrans[i] = collectRoot.GetChild(i) as RectTransform;
                m_TargetAnim[i] = m_TargetTrans[i].GetComponent<Animation>();
                m_TargetText[i] = m_TargetTrans[i].Find("Text").GetComponent<Text>();
                m_TargetRight[i] = m_TargetTrans[i].Find("Right").GetComponent<Image>();
            }

            m_MoveText = transform.Find("ScoreBoard/MoveText").GetComponent<Text>();
            m_ScoreText = transform.Find("ScoreBoard/ScoreText").GetComponent<Text>();
            m_ScoreBar = transform.Find("ScoreBoard/SliderBar/slider/FillArea").GetComponent<Image>();

            hammer_add = btn_hammer.gameObject.transform.Find("add").gameObject;
            cross_add = btn_cross.gameObject.transform.Find("add").gameObject;
            colorful_add = btn_colorful.gameObject.transform.Find("add").gameObject;

            hammer_text = btn_hammer.gameObject.transform.Find("num/Text").GetComponent<Text>();
            cross_text = btn_cross.gameObject.transform.Find("num/Text").GetComponent<Text>();
            colorful_text = btn_colorful.gameObject.transform.Find("num/Text").GetComponent<Text>();

            hammer_lock = btn_hammer.gameObject.transform.Find("lock").gameObject;
            cross_lock = btn_cross.gameObject.transform.Find("lock").gameObject;
            colorful_lock = btn_colorful.gameObject.transform.Find("lock").gameObject;

            maskPanel = transform.Find("MaskPanel").gameObject;
            buttonsRoot = transform.Find("Banner");
            bannerMask = transform.Find("Banner/BannerMask").gameObject;
            boardMask = transform.Find("ScoreBoard/BoardMask").gameObject;

            var levelData = FruitGarden.LevelManager.Instance.data;
            effect_stars = new GameObject[3];
            effectStars = new RectTransform[3];
            starsDone = new bool[3];
            // Star widgets are found by building the paths star1 through star3 from the loop
            // index.
            for (int i = 0; i < m_StarsObjs.Length; i++)
            {
                m_StarsObjs[i] = transform.Find("ScoreBoard/SliderBar/Stars/star" + (i+1) + "/show").gameObject;
                effect_stars[i] = transform.Find("ScoreBoard/SliderBar/Stars/star" + (i+1) + "/effect_star").gameObject;
                effectStars[i] = transform.Find("ScoreBoard/SliderBar/Stars/star" + (i+1) + "/effectStar") as RectTransform;
            }
            // Runs last, because it touches nearly every reference looked up above.
            ReSetPage();
        }

        /// <summary>
        /// Refreshes the three prop buttons from PropManager. A count of zero or less shows the add
        /// badge and leaves the number text unchanged; a positive count hides the badge and writes
        /// the count, so 3 hammers shows "3" with no badge.
        /// </summary>
        void ResetProp()
        {
            int count = PropManager.Instance.GetPropCount(PropType.HAMMER);
            if (count <= 0)
            {
                hammer_add.SetActive(true);
            }
            else
            {
                hammer_add.SetActive(false);
                hammer_text.text = count.ToString();
            }
            count = PropManager.Instance.GetPropCount(PropType.CROSS);
            if (count <= 0)
            {
                cross_add.SetActive(true);
            }
            else
            {
                cross_add.SetActive(false);
                cross_text.text = count.ToString();
            }
            count = PropManager.Instance.GetPropCount(PropType.COLORFUL);
            if (count <= 0)
            {
                colorful_add.SetActive(true);
            }
            else
            {
                colorful_add.SetActive(false);
                colorful_text.text = count.ToString();
            }
        }

        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "ItemDestroy":
                    var item = message.Body as Item;

                    // CheckTarget returns the target slot index for the destroyed item, or -1 when
                    // the item is not one of the level's targets.
                    int indexCollect = LevelManager.Instance.CheckTarget(item.baseData);
                    if (indexCollect != -1)
                    {
                        //如果是不需要再收集的目标
                        if (LevelManager.Instance.gameData.targetCount[indexCollect] <= 0)
                        {
                            // The target is already complete: show the check mark, clamp the count
                            // at zero and leave the switch without spawning a flying sprite.
                            m_TargetRight[indexCollect].gameObject.SetActive(true);
                            m_TargetText[indexCollect].gameObject.SetActive(false);
                            LevelManager.Instance.gameData.targetCount[indexCollect] = 0;
                            break;
                        }
                        // The logical count drops at once; the on-screen number drops only when
                        // the flying sprite lands.
                        LevelManager.Instance.gameData.targetCount[indexCollect]--;

                        // Converts the item's world position to screen space through the main
                        // camera, then into the slot's local space through the UI camera, so the
                        // copy starts exactly over the destroyed item.
                        Vector2 screenPoint = Camera.main.WorldToScreenPoint(item.transform.position);
                        Vector2 anchor = Vector3.zero;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_TargetTrans[indexCollect], screenPoint, TTUIRoot.Instance.uiCamera, out anchor);

                        // The copy is parented to the target slot and made its last sibling, so it
                        // draws above the slot's icon at a fixed 60 by 60 size.
                        GameObject tar = GameObject.Instantiate(collectTarget,m_TargetTrans[indexCollect]);
                        RectTransform tarTrans = tar.transform as RectTransform;
                            
                        tar.GetComponent<Image>().sprite = item.GetCurrentSprite();
                        tarTrans.anchoredPosition = anchor;

                        tar.transform.localScale = Vector3.one;
                        tar.transform.SetAsLastSibling();
                        tarTrans.sizeDelta = new Vector2(60f, 60f);
                        BezierMove shifter = tar.AddComponent<BezierMove>();
                        float time = 0.75f;
                        tar.transform.DOScale(Vector3.one * 0.9f, time);
                        // BezierMove gets the start point, the slot's "image" child position as
                        // the end point, the 0.75 second duration, the slot index and a callback,
                        // while the copy also shrinks to 0.9 scale over the same 0.75 seconds.
                        shifter.Set(tarTrans.anchoredPosition, (m_TargetTrans[indexCollect].Find("image").transform as RectTransform).anchoredPosition,
                            time,
                            indexCollect, () => {
                            // Runs from the callback: counts down the displayed total, swaps the
                            // number for a check mark at zero, plays the slot animation and sound,
                            // then destroys the copy.
                            targetCount[indexCollect] -= 1;
                            if (targetCount[indexCollect] <= 0)
                            {
                                m_TargetRight[indexCollect].gameObject.SetActive(true);
                                m_TargetText[indexCollect].gameObject.SetActive(false);
                                targetCount[indexCollect] = 0;
                            }
                            // Stopping before playing restarts the animation from the beginning
                            // when sprites land in quick succession.
                            if (m_TargetAnim[indexCollect].isPlaying)
                            {
                                m_TargetAnim[indexCollect].Stop();
                                m_TargetAnim[indexCollect].Play();
                            }
                            else
                            {
                                m_TargetAnim[indexCollect].Play();
                            }
                            soundMgr.Play("Sounds/sound_target_collect", Vector3.zero,0.3f);
                            m_TargetText[indexCollect].text = targetCount[indexCollect].ToString();
                            GameObject.Destroy(tar);
                        });
                        shifter.Play();
                    }
                    break;

                case "UPDATE_SCORE":
                    var gameData = LevelManager.Instance.gameData;
                    var levelData = LevelManager.Instance.data;
                    m_ScoreText.text = gameData.totalScore.ToString();

                    // The bar is split into thirds, one per star. For example, with thresholds
                    // 1000, 2000 and 3000: a score of 500 fills 500/1000 × 1/3 ≈ 0.17, 1500 fills
                    // 1500/2000 × 2/3 = 0.5, and 4000 gives 1.33, which is clamped to 1.
                    float star = 0;
                    float percentage = 0;
                    if (gameData.totalScore < levelData.star1)
                    {
                        percentage = (float)gameData.totalScore / (float)levelData.star1;
                        star = 1 / 3f;
                    } else if(gameData.totalScore < levelData.star2) {
                        percentage = (float)gameData.totalScore / (float)levelData.star2;
                        star = 2 / 3f;
                    }
                    else {
                        percentage = (float)gameData.totalScore / (float)levelData.star3;
                        star = 1;
                    }
                    var value = Max_Value * percentage * star;
                    if (value > Max_Value)                        value = Max_Value;
                    m_ScoreBar.DOFillAmount(value, .5f);
                    // All three checks run on every update, so a single large score jump can
                    // trigger several stars at once; CheckStarEffect ignores stars already shown.
                    if (gameData.totalScore >= levelData.star1)
                    {
                        CheckStarEffect(0);
                    }
                    if (gameData.totalScore >= levelData.star2)
                    {
                        CheckStarEffect(1);
                    }
                    if (gameData.totalScore >= levelData.star3)
                    {
                        CheckStarEffect(2);

                    }
                    break;
                case "UPDATE_MOVES":
                    var gameData2 = message.Body as GameData;

                    Sequence seq = DOTween.Sequence();
                    // Resetting the scale first makes overlapping updates start each 0.5 second
                    // pulse (to 1.2 and back to 1.0) from normal size.
                    m_MoveText.transform.localScale = Vector3.one;
                    seq.Append(m_MoveText.transform.DOScale(1.2f, .25f));
                    seq.Append(m_MoveText.transform.DOScale(1.0f, .25f));
                    m_MoveText.text = gameData2.remainStep.ToString();
                    break;
                case "PropCountChange":
                    ResetProp();
                    break;
                case "PROP_USING_STATE_CHANGE":
                    PropType type = (PropType)message.Body;
                    SetUsingProp(type);
                    break;
                case "ON_BACK_PRESS":
                    // Back press opens the pause page only when this page is visible and the game
                    // isn't already paused; OnPauseClick adds its own checks.
                    if (gameObject.activeSelf)
                    {
                        if (!LevelManager.Instance.IsPause())
                        {
                            OnPauseClick();
                        }
                    }
                    break;
                case "GUIDE_STATE_CHANGED":
                    var state = (bool)message.Body;
                    bannerMask.SetActive(state);
                    boardMask.SetActive(state);
                    // Moving the mask to the end of the Banner's children draws it over the prop
                    // buttons.
                    bannerMask.transform.SetAsLastSibling();
                    break;
            }
        }


        /// <summary>
        /// Reveals star i once: the effect star starts at zero scale below the bar, offset 75 units
        /// left per index (star 0 at (0, -300), star 2 at (-150, -300)). It grows to 0.9 over 0.6
        /// s, then moves to its slot while rescaling over 0.45 s, and on completion the real star,
        /// its effect and a sound are shown.
        /// </summary>
        private void CheckStarEffect(int i)
        {
            if (!starsDone[i])
            {
                starsDone[i] = true;
                effectStars[i].gameObject.SetActive(true);
                effectStars[i].transform.localScale = Vector3.zero;
                effectStars[i].anchoredPosition = new Vector2(i * -75, -300);
                Sequence seq = DOTween.Sequence();
                seq.Append(effectStars[i].transform.DOScale(Vector3.one * 0.9f, 0.6f));
                seq.Append(effectStars[i].DOAnchorPos(Vector2.zero, 0.45f));
                seq.Join(effectStars[i].transform.DOScale(new Vector2(TWEEN_SPEED, TWEEN_SPEED), 0.45f));
                seq.OnComplete(() => {
                    m_StarsObjs[i].SetActive(true);
                    effect_stars[i].SetActive(true);
                    effectStars[i].gameObject.SetActive(false);
                    soundMgr.Play("Sounds/sound_starshow", Vector3.zero);
                });
                seq.Play();
            }
        }

        /// <summary>
        /// Returns the page to the start-of-level state: prop counts, empty score bar, hidden
        /// masks, level label, full move count, hidden stars, target icons and counts, and no prop
        /// in use.
        /// </summary>
        void ReSetPage()
        {
            //清除目标数据
            var levelData = LevelManager.Instance.data;
            var gameData = LevelManager.Instance.gameData;
            ResetProp();
            m_ScoreBar.fillAmount = 0;
            m_ScoreText.text = "0";
            boardMask.SetActive(false);
            bannerMask.SetActive(false);
            var level = LevelManager.Instance.data.level;
            // Levels are shown as group-index in groups of 48: level 50 gives 50 % 48 = 2 and (49
            // / 48) + 1 = 2, so "2-2"; level 48 gives a remainder of 0, which is replaced by 48,
            // and (47 / 48) + 1 = 1, so "1-48".
            var levelNum = level % 48;
            if (levelNum == 0) levelNum = 48;
            var levelMode = (level - 1) / 48 + 1;
            LevelNum.text = string.Format("{0}-{1}", levelMode, levelNum);
            m_MoveText.text = levelData.moves.ToString();
            oriMoveColor = m_MoveText.color;
            for (int i = 0; i < m_StarsObjs.Length; i++)
            {
                m_StarsObjs[i].gameObject.SetActive(false);
                effect_stars[i].SetActive(false);
                effectStars[i].gameObject.SetActive(false);
                starsDone[i] = false;
            }
            Image image = null;
            Image anim = null;
            for (int i = 0; i < levelData.targetList.Count; i++)
            {
                var target = levelData.targetList[i];
                image = m_TargetTrans[i].Find("image").GetComponent<Image>();
                anim = m_TargetTrans[i].Find("anim").GetComponent<Image>();
                
                // Targets with item id 0 take their icon from the target's colour; all other ids
                // use colour 0. The slot's anim image always gets the same sprite as its icon.
                if (target.itemData.id == 0)
                {
                    image.sprite = ItemFactory.Instance.GetItemSprite(target.itemData.id, target.itemData.color);
                    anim.sprite = image.sprite;
                }
                else
                {
                    image.sprite = ItemFactory.Instance.GetItemSprite(target.itemData.id, 0);
                    anim.sprite = image.sprite;
                }
            }
            // Slots beyond the level's target count are hidden. Every slot gets its number shown
            // and its check mark hidden again, undoing any completion from a previous play.
            for (int i = 0; i < m_TargetTrans.Length; i++)
            {
                if (levelData.targetList.Count > i)
                {
                    CollectData data = levelData.targetList[i];
                    m_TargetText[i].text = data.count.ToString();
                    m_TargetTrans[i].gameObject.SetActive(true);
                    targetCount[i] = data.count;
                }
                else
                {
                    m_TargetTrans[i].gameObject.SetActive(false);
                }
                m_TargetText[i].gameObject.SetActive(true);
                m_TargetRight[i].gameObject.SetActive(false);
            }
            SetUsingProp(PropType.NONE);
        }

        public override void Active()
        {
            // Resetting before base.Active keeps the previous level's values from showing when the
            // page appears.
            ReSetPage();
            base.Active();
            // Snaps the panels to y = 150 and y = 70, then tweens them over 0.7 s back to the
            // positions saved in Awake, so they slide in on each activation.
            scoreBoard.anchoredPosition = new Vector2(scoreBoard.anchoredPosition.x, 150);
            banner.anchoredPosition = new Vector2(banner.anchoredPosition.x, 70);
            scoreBoard.DOAnchorPos(scoreOriginal, 0.7f);
            banner.DOAnchorPos(bannerOriginal, 0.7f);
        }

        /// <summary>
        /// Any type other than NONE turns the mask on. All three buttons first go back under the
        /// Banner, then only the chosen one is moved to the page root as last sibling so it draws
        /// above the mask panel. SetParent keeps world position, so the button does not jump on
        /// screen.
        /// </summary>
        void SetUsingProp(PropType type)
        {
            bool state = true;
            if (type == PropType.NONE) state = false;
            usingProp = state;
            maskPanel.SetActive(state);
            btn_hammer.transform.SetParent(buttonsRoot);
            btn_cross.transform.SetParent(buttonsRoot);
            btn_colorful.transform.SetParent(buttonsRoot);
            if (type == PropType.HAMMER)
            {
                btn_hammer.transform.SetParent(transform);
                btn_hammer.transform.SetAsLastSibling();
            }
            else if (type == PropType.CROSS)
            {
                btn_cross.transform.SetParent(transform);
                btn_cross.transform.SetAsLastSibling();
            }
            else if (type == PropType.COLORFUL)
            {
                btn_colorful.transform.SetParent(transform);
                btn_colorful.transform.SetAsLastSibling();
            }
        }
        public override void Hide()
        {
            base.Hide();
        }

        void OnPauseClick()
        {
            // Pausing is refused while the level disallows UI or while a prop is selected.
            if (!LevelManager.Instance.CanShowUI() || usingProp == true) return;
            GlobalDelegate.OnButtonClick();
            ShowPage<GamePausePage>();
        }

        /// <summary>
        /// The click sound plays even when the click is then ignored. With no hammers this opens
        /// the purchase page and announces which prop was clicked; otherwise it cancels whatever
        /// prop is in use or selects the hammer.
        /// </summary>
        void OnHammerClick()
        {
            GlobalDelegate.OnButtonClick();
            if (!LevelManager.Instance.CanShowUI()) return;
            if (PropManager.Instance.GetPropCount(PropType.HAMMER) <= 0)
            {
                ShowPage<BuyPropsPage>();
                AppFacade.Instance.SendMessageCommand("PropButtonClick", PropType.HAMMER);
            }
            else if (usingProp)
            {
                // usingProp covers any prop, so clicking the hammer while another prop is selected
                // cancels that prop rather than switching to the hammer.
                PropManager.Instance.SetUsingProp(PropType.NONE);
            }
            else if(!usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.HAMMER);
            }
        }

        /// <summary>
        /// Same flow as OnHammerClick for the cross prop: buy page at zero, cancel if any prop is
        /// in use, otherwise select the cross.
        /// </summary>
        void OnCrossClick()
        {
            GlobalDelegate.OnButtonClick();
            if (!LevelManager.Instance.CanShowUI()) return;
            if (PropManager.Instance.GetPropCount(PropType.CROSS) <= 0)
            {
                ShowPage<BuyPropsPage>();
                AppFacade.Instance.SendMessageCommand("PropButtonClick", PropType.CROSS);
            }
            else if (usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.NONE);
            }
            else if (!usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.CROSS);
            }
        }

        /// <summary>
        /// Same flow as OnHammerClick for the colorful prop. The page's own state changes only when
        /// PROP_USING_STATE_CHANGE comes back through OnMessage.
        /// </summary>
        void OnColorClick()
        {
            GlobalDelegate.OnButtonClick();
            if (!LevelManager.Instance.CanShowUI()) return;
            if (PropManager.Instance.GetPropCount(PropType.COLORFUL) <= 0)
            {
                ShowPage<BuyPropsPage>();
                AppFacade.Instance.SendMessageCommand("PropButtonClick", PropType.COLORFUL);
            }
            else if (usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.NONE);
            }
            else if (!usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.COLORFUL);
            }
        }
    }
}
