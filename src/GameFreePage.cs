/*
 * Offers to continue a failed level. Active resets a slider and restarts a reusable 10-second
 * tween that fills it to 1, then slides the frame in. The free button sends two SDK messages and
 * slides the frame out, and its callback grants ContinueLife(5). Close slides the frame out and
 * opens GameFailedPage. Hide pauses the timer, so the fill stops whenever the page goes away.
 */
using UnityEngine;
using UnityEngine.UI;
using FruitGarden;
using PribeZa.UI;
using DG.Tweening;
using LuaFramework;

namespace PribeZa.UI
{
public class GameFreePage : TTUIPage
{
	Slider slider;
	Tweener timer;
	private Button button_free;
	private Button button_close;
	private Vector2 originPoint;
	private Vector2 targetPoint;
	private RectTransform frame;


	private string[] m_MessageList =
	{
		"ShowHomePage",
        "VIDEO_RESP"
	};

	public GameFreePage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
    }

    public override void Awake(GameObject go)
    {
		slider = transform.Find ("Frame/slider").GetComponent<Slider> ();
        button_free = transform.Find("Frame/Button-Free").GetComponent<Button>();
        button_close = transform.Find("Frame/Button-close").GetComponent<Button>();

        button_free.onClick.AddListener(OnFreeClick);
        button_close.onClick.AddListener(OnCloseClick);

        frame = transform.Find("Frame") as RectTransform;
		originPoint = frame.anchoredPosition;
		targetPoint = new Vector2 (originPoint.x, 800);

		// Drives slider.value to 1 over 10 seconds; SetAutoKill(false) keeps the tween alive so
		// Active can Restart it on each showing.
		timer = DOTween.To(delegate() {
			return slider.value;
		}, delegate(float value) {
			slider.value = value;
		}, 1, 10).OnComplete (delegate() {
		}).SetAutoKill(false);

        Controller.Instance.RegisterViewCommand(this, m_MessageList);
    }

    public override void OnMessage(IMessage message)
    {
        switch(message.Name)
        {
            case "VIDEO_RESP":
                break;
        }
    } 

	public override void Active()
	{
		base.Active ();
		// The slider is cleared before the tween restarts, so each showing begins with an empty
		// bar.
		slider.value = 0;
		timer.Restart (true);

        GlobalDelegate.OnPageShow(this);

		frame.anchoredPosition = targetPoint;
		frame.DOAnchorPos (originPoint, TWEEN_SPEED).SetEase(Ease.InOutBack);
	} 

	void OnFreeClick()
	{
        GlobalDelegate.OnButtonClick();
        GlobalDelegate.OnPageHide(this);

        AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(3, null));
        // The second message carries ConsumeData("WATCH_VIDEO", 100, 1); both messages are sent
        // before the slide-out begins.
        AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(34, new ConsumeData("WATCH_VIDEO", 100, 1)));
        GameContinue();
    }

    void OnCloseClick()
    {
        GlobalDelegate.OnPageHide(this);
        frame.anchoredPosition = originPoint;
        frame.DOAnchorPos(targetPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(() => 
        {
            TTUIPage.ShowPage<GameFailedPage>();
            Hide();
        });
    }

    void GameContinue()
    {
        frame.anchoredPosition = originPoint;
        frame.DOAnchorPos(targetPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(() => 
        {
            // ContinueLife(5) runs only after the frame has left, and Hide pauses the timer again.
            LevelManager.Instance.ContinueLife(5);
            timer.Pause();

            Hide();
        });
    }

	public override void Hide ()
	{
		base.Hide ();
		timer.Pause ();
	}

}
}
