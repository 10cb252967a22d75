/*
 * Pause panel for a level. Active pauses the level, shows one of two button frames depending on
 * whether a native ad is available, and slides that frame in with a DOTween animation. Each button
 * slides the frame back out, and when the tween completes it hides the page, and Hide resumes the
 * level. Retry and menu first restart or end the level in that callback. Controller messages
 * switch frames when ads are toggled and treat the back key like the restart button.
 */
using DG.Tweening;
using FruitGarden;
using LuaFramework;
using UnityEngine;
using UnityEngine.UI;

namespace PribeZa.UI
{
    public class GamePausePage : TTUIPage
    {
        private Button restart;
        private Button retry;
        private Button menu;
        private Button restart_adv;
        private Button retry_adv;
        private Button menu_adv;
        /// <summary>
        /// Registered with the controller in Awake; OnMessage handles exactly these two names and
        /// ignores any other.
        /// </summary>
        private string[] m_MessageList = { "AdvSwitch", "ON_BACK_PRESS" };
        /// <summary>
        /// The active resting and offset positions, copied in Active from pair 1 (plain frame) or
        /// pair 2 (ad frame); every tween reads only this pair.
        /// </summary>
        private Vector2 originPoint;
        private Vector2 targetPoint;
        private Vector2 originPoint1;
        private Vector2 targetPoint1;
        private Vector2 originPoint2;
        private Vector2 targetPoint2;
        private RectTransform currentFrame;
        private RectTransform frame;
        private RectTransform frame_adv;
        /// <summary>
        /// False while any slide tween runs and set true when the entry tween completes, so the
        /// back key cannot start a second tween mid-animation.
        /// </summary>
        private bool tweenFinish;
        /// <summary>
        /// Set in Awake and by AdvSwitch, but Active picks the frame from ADState.hasNative
        /// instead, overriding any visibility set here.
        /// </summary>
        private bool haveADS;
        private SDKManager m_SDKMgr;

        public GamePausePage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
        {
        }

        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
            Button restartButton = transform.Find("Frame/Buttons/Button-Restart").GetComponent<Button>();
            Button retryButton = transform.Find("Frame/Buttons/Button-Retry").GetComponent<Button>();
            Button menuButton = transform.Find("Frame/Buttons/Button-Menu").GetComponent<Button>();
            Button restartAdvButton = transform.Find("Frame-ads/Buttons/Button-Restart").GetComponent<Button>();
            Button retryAdvButton = transform.Find("Frame-ads/Buttons/Button-Retry").GetComponent<Button>();
            Button menuAdvButton = transform.Find("Frame-ads/Buttons/Button-Menu").GetComponent<Button>();

            restartButton.onClick.AddListener(this.OnRestartClick);
            restartAdvButton.onClick.AddListener(this.OnRestartClick);
            retryButton.onClick.AddListener(this.OnRetryClick);
            retryAdvButton.onClick.AddListener(this.OnRetryClick);
            menuButton.onClick.AddListener(this.OnMenuClick);
            menuAdvButton.onClick.AddListener(this.OnMenuClick);

            frame = transform.Find("Frame") as RectTransform;
            frame_adv = transform.Find("Frame-ads") as RectTransform;
            // Placeholder until Active reassigns it before the first tween uses it.
            currentFrame = frame_adv;
            originPoint1 = frame.anchoredPosition;
            // Only y changes, so the slide is vertical; a frame resting at (0, -20) gets the
            // offset position (0, 800).
            targetPoint1 = new Vector2(originPoint1.x, 800);
            originPoint2 = frame_adv.anchoredPosition;
            targetPoint2 = new Vector2(originPoint2.x, 600);

            haveADS = AppConst.ADSMode;
            frame.gameObject.SetActive(!haveADS);
            frame_adv.gameObject.SetActive(haveADS);
            m_SDKMgr = AppFacade.Instance.GetManager<Manager>("SDKManager") as SDKManager;
        }

        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "AdvSwitch":
                    haveADS = (bool)message.Body;
                    frame.gameObject.SetActive(!haveADS);
                    frame_adv.gameObject.SetActive(haveADS);
                    break;
                case "ON_BACK_PRESS":
                    // Acts only when the page is visible, the level is paused and no tween is
                    // running.
                    if (gameObject.activeSelf && FruitGarden.LevelManager.Instance.IsPause() && tweenFinish)
                    {
                        OnRestartClick();
                    }
                    break;
            }
        }

        public override void Active()
        {
            tweenFinish = false;
            //有广告可用
            if (FruitGarden.ADState.hasNative)
            {
                // Requests the native ad only in this branch, while Hide always sends HIDE_AD
                // whichever frame was shown.
                m_SDKMgr.CallAndroid(new FruitGarden.MsgInfo(FruitGarden.MsgInfo.Command.SHOW_AD, null));
                frame_adv.gameObject.SetActive(true);
                frame.gameObject.SetActive(false);
                currentFrame = frame_adv;
                originPoint = originPoint2;
                targetPoint = targetPoint2;
            }
            //没广告可用
            else
            {
                frame.gameObject.SetActive(true);
                frame_adv.gameObject.SetActive(false);
                currentFrame = frame;
                originPoint = originPoint1;
                targetPoint = targetPoint1;
            }
            base.Active();
            GlobalDelegate.OnPageShow(this);
            FruitGarden.LevelManager.Instance.PauseGame();
            // Snaps to the offset position first, so the frame always enters from the same place
            // even if a previous tween left it elsewhere.
            currentFrame.anchoredPosition = targetPoint;
            currentFrame.DOAnchorPos(originPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(() => { tweenFinish = true; });
        }

        public override void Hide()
        {
            // Hides the ad before the page, then resumes the level, so every button path ends with
            // the game unpaused.
            m_SDKMgr.CallAndroid(new FruitGarden.MsgInfo(FruitGarden.MsgInfo.Command.HIDE_AD, null));
            base.Hide();
            FruitGarden.LevelManager.Instance.ResumeGame();
        }

        private void OnRestartClick()
        {
            tweenFinish = false;
            GlobalDelegate.OnButtonClick();
            GlobalDelegate.OnPageHide(this);
            // Mirrors the entry: start at rest, slide to the offset position, and hide only in
            // OnComplete so the page stays visible until the slide-out ends.
            currentFrame.anchoredPosition = originPoint;
            currentFrame.DOAnchorPos(targetPoint, TWEEN_SPEED, false).SetEase(Ease.InOutBack).OnComplete(() => 
            {
                tweenFinish = true;
                Hide();
            });
        }

        private void OnRetryClick()
        {
            tweenFinish = false;
            GlobalDelegate.OnButtonClick();
            GlobalDelegate.OnPageHide(this);
            currentFrame.anchoredPosition = originPoint;
            currentFrame.DOAnchorPos(targetPoint, TWEEN_SPEED, false).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                // Retry runs before Hide, so ResumeGame is called after the level restarts.
                FruitGarden.LevelManager.Instance.Retry();
                Hide();
            });
        }

        //回到主菜单
        private void OnMenuClick()
        {
            tweenFinish = false;
            GlobalDelegate.OnButtonClick();
            GlobalDelegate.OnPageHide(this);
            currentFrame.anchoredPosition = originPoint;
            currentFrame.DOAnchorPos(targetPoint, TWEEN_SPEED, false).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                FruitGarden.LevelManager.Instance.EndGame();
                // The level page is shown before this page hides, and the menu music starts on
                // that switch.
                ShowPage<GameLevelPage>();
                AppFacade.Instance.GetManager<SoundManager>("SoundManager").PlayBacksound("Sounds/music_menu", true, true);
                Hide(); 
            });
            // Runs immediately on click, before the slide-out finishes, unlike EndGame, which
            // waits for the tween callback.
            FruitGarden.LevelManager.Instance.OnGameFailed();
        }
    }

}
