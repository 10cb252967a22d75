/*
 * A game-over pop-up with two alternative layouts. When ADState.hasNative is set, Active shows
 * "Frame-adv" and sends SDK message 19; otherwise it shows "Frame". Active stores the chosen frame
 * in currentFrame and copies that frame's rest and y-800 points into originPoint and targetPoint,
 * which the back and retry handlers reuse for the slide-out. Both layouts' buttons share the same
 * two handlers. Active sends SHOW_AD and Hide sends HIDE_AD.
 */
using UnityEngine;
using UnityEngine.UI;
using FruitGarden;
using PribeZa.UI;
using DG.Tweening;
using LuaFramework;

namespace PribeZa.UI
{
public class GameFailedPage : TTUIPage
{

	private Button button_back, button_retry;
    private Button button_back_adv, button_retry_adv;

    /// <summary>
    /// Suffix 1 belongs to frame and suffix 2 to frame_adv; Active copies one pair into the
    /// unsuffixed pair that the click handlers animate between.
    /// </summary>
    private Vector2 originPoint, targetPoint, originPoint1, targetPoint1, originPoint2, targetPoint2;

    private RectTransform currentFrame, frame, frame_adv;


    /// <summary>
    /// No message names are listed for registration.
    /// </summary>
    private string[] m_MessageList =
	{
	};

    public GameFailedPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
    }

    public override void Awake(GameObject go)
    {
        Controller.Instance.RegisterViewCommand(this, m_MessageList);

        frame = transform.Find("Frame") as RectTransform;
        frame_adv = transform.Find("Frame-adv") as RectTransform;
        // Placeholder until Active picks a frame; the handlers expect Active to have run first.
        currentFrame = frame_adv;

        originPoint1 = frame.anchoredPosition;
        targetPoint1 = new Vector2(originPoint1.x, 800);

        originPoint2 = frame_adv.anchoredPosition;
        targetPoint2 = new Vector2(originPoint2.x, 800);

        button_back = transform.Find("Frame/Button-back").GetComponent<Button>();
        button_retry = transform.Find("Frame/Button-retry").GetComponent<Button>();

        button_back_adv = transform.Find("Frame-adv/Button-back").GetComponent<Button>();
        button_retry_adv = transform.Find("Frame-adv/Button-retry").GetComponent<Button>();

        button_back.onClick.AddListener(OnBackClick);
        button_retry.onClick.AddListener(OnRetryClick);

        button_back_adv.onClick.AddListener(OnBackClick);
        button_retry_adv.onClick.AddListener(OnRetryClick);
    }

    public override void OnMessage(IMessage message)
    {
        switch (message.Name)
        {
            case "COINS_CHANGE":
                break;
        }
    }

    public override void Active()
    {
        base.Active();
        LevelManager.Instance.OnGameFailed();

		// Example: when hasNative is true, frame_adv is shown, originPoint becomes originPoint2
		// and targetPoint becomes targetPoint2.
		if (ADState.hasNative)
        {
            SDKManager sdk = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
            sdk.CallAndroid(new MsgInfo(19, null));

            frame.gameObject.SetActive(false);
            frame_adv.gameObject.SetActive(true);

            currentFrame = frame_adv;
            originPoint = originPoint2;
            targetPoint = targetPoint2;
        }
        else
        {
            frame.gameObject.SetActive(true);
            frame_adv.gameObject.SetActive(false);

            currentFrame = frame;
            originPoint = originPoint1;
            targetPoint = targetPoint1;
        }

        SoundManager soundMgr = AppFacade.Instance.GetManager<SoundManager>("SoundManager");
        soundMgr.PlayBacksound("Sounds/music_fail", true, false);

        SDKManager SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
        // Balanced by HIDE_AD in Hide, which both handlers reach through their tween callbacks.
        SDKMgr.CallAndroid(new MsgInfo(MsgInfo.Command.SHOW_AD, null));

        GlobalDelegate.OnPageShow(this);

        currentFrame.anchoredPosition = targetPoint;
        currentFrame.DOAnchorPos(originPoint, TWEEN_SPEED).SetEase(Ease.InOutBack);
    } 


    /// <summary>
    /// Slides currentFrame out; the callback then ends the game, hides this page, opens
    /// GameLevelPage and switches to menu music, in that order.
    /// </summary>
    private void OnBackClick()
	{
        GlobalDelegate.OnPageHide(this);
        // Reset to the rest point so the slide-out starts from a known place even if the slide-in
        // is still running.
        currentFrame.anchoredPosition = originPoint;

        GlobalDelegate.OnButtonClick();

        currentFrame.DOAnchorPos(targetPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(() => 
        {
            LevelManager.Instance.EndGame();
            this.Hide();
            TTUIPage.ShowPage<GameLevelPage>();

            SoundManager soundMgr = AppFacade.Instance.GetManager<SoundManager>("SoundManager");
            soundMgr.PlayBacksound("Sounds/music_menu", true, true);
        });
    }

	/// <summary>
	/// Uses the same slide-out, then calls LevelManager.Retry before Hide; it opens no other page.
	/// </summary>
	private void OnRetryClick ()
	{
        GlobalDelegate.OnPageHide(this);

        GlobalDelegate.OnButtonClick();
        currentFrame.anchoredPosition = originPoint;
        currentFrame.DOAnchorPos(targetPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(() => 
        {
            LevelManager.Instance.Retry ();
            this.Hide ();
        });
	}

    public override void Hide()
    {
        SDKManager sdk = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
        sdk.CallAndroid(new MsgInfo(MsgInfo.Command.HIDE_AD, null));

        base.Hide();
    }
}
}
