/*
 * A pop-up for buying one prop at a time. A "PropButtonClick" message sets which prop it sells and
 * shows that prop's icon and price, and "COINS_CHANGE" redraws the coin count. Active pauses the
 * level and slides the frame in. Close slides the frame out, and Hide then resumes the game, so
 * every Active is matched by a Hide. A purchase goes through PropManager.BuyThreeProp; success
 * broadcasts prop and coin messages and opens GetPropPage, while a result of -1 sends the same SDK
 * message as the coin button.
 */
using FruitGarden;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LuaFramework;

namespace PribeZa.UI
{
public class BuyPropsPage : TTUIPage
{
    /// <summary>
    /// Message names registered in Awake; OnMessage switches on these same strings.
    /// </summary>
    private string[] m_MessageList =
    {
        "PropButtonClick",
        "COINS_CHANGE"
    };

    /// <summary>
    /// originPoint is the frame's layout position; targetPoint keeps its x with y at 800 and is the
    /// start of the slide-in and the end of the slide-out.
    /// </summary>
    private Vector2 originPoint, targetPoint;
    private Button button_free, button_buy, button_close, button_coins;
    private GameObject hammer, cross, colorful;
    private Text price_text, coins_text;
    private SDKManager SDKMgr;
    private RectTransform frame;
    /// <summary>
    /// Set by the last "PropButtonClick" message and read by ResetPage and OnBuyClick; before any
    /// such message it holds the enum default.
    /// </summary>
    private PropType type;

    public BuyPropsPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
    }

    public override void Awake(GameObject go)
    {
        Controller.Instance.RegisterViewCommand(this, m_MessageList);

        frame = transform.Find("Frame").transform as RectTransform;
        SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");

        hammer = transform.Find("Frame/Content/hammer").gameObject;
        cross = transform.Find("Frame/Content/cross").gameObject;
        colorful = transform.Find("Frame/Content/colorful").gameObject;

        button_free = transform.Find("Frame/Button-Free").GetComponent<Button>();
        button_buy = transform.Find("Frame/Button-Buy").GetComponent<Button>();
        button_close = transform.Find("Frame/Button-close").GetComponent<Button>();
        button_coins = transform.Find("Frame/Button-coin").GetComponent<Button>();

        coins_text = button_coins.transform.Find("Text").GetComponent<Text>();
        price_text = button_buy.transform.Find("Price").GetComponent<Text>();

        button_free.onClick.AddListener(OnFreeClick);
        button_buy.onClick.AddListener(OnBuyClick);
        button_close.onClick.AddListener(OnCloseClick);
        button_coins.onClick.AddListener(OnCoinsClick);

        // Captured once here, so the rest point is whatever the layout had when Awake ran.
        originPoint = frame.anchoredPosition;
        targetPoint = new Vector2(originPoint.x, 800);
    }

    public override void OnMessage(IMessage message)
    {
        switch (message.Name)
        {
            case "PropButtonClick":
                // The message body must be a boxed PropType, or the cast throws.
                type = (PropType)message.Body;
                ResetPage();
                break;
            case "COINS_CHANGE":
                Refresh();
                break;
        }

    }

    /// <summary>
    /// Hides all three icons, then shows only the one for type and writes its price; for example
    /// CROSS shows cross with "435". A type outside the three leaves every icon hidden and
    /// price_text unchanged.
    /// </summary>
    private void ResetPage()
    {
        hammer.gameObject.SetActive(false);
        cross.gameObject.SetActive(false);
        colorful.gameObject.SetActive(false);

        // This local only feeds the label; the actual charge is decided inside
        // PropManager.BuyThreeProp.
        int price = 300;
        int player_money = InitScript.GetCoinsCount();
        coins_text.text = player_money.ToString();

        if (type == PropType.HAMMER)
        {
            price = 300;
            price_text.text = price.ToString();
            hammer.gameObject.SetActive(true);
        }
        else if (type == PropType.CROSS)
        {
            price = 435;
            price_text.text = price.ToString();
            cross.gameObject.SetActive(true);
        }
        else if (type == PropType.COLORFUL)
        {
            price = 570;
            price_text.text = price.ToString();
            colorful.gameObject.SetActive(true);
        }
    }

    public override void Refresh()
    {
        base.Refresh();
        int player_money = InitScript.GetCoinsCount();
        coins_text.text = player_money.ToString();
    }

    public override void Active()
    {
        // Paired with ResumeGame in Hide, which closing reaches only after the slide-out tween.
        LevelManager.Instance.PauseGame();

        base.Active();


        if (ADState.hasOffer)
        {
            button_free.gameObject.SetActive(true);
        }
        else
        {
            button_free.gameObject.SetActive(false);
        }


        // Snapping to targetPoint first makes every slide-in start from the same place.
        frame.anchoredPosition = targetPoint;
        frame.DOAnchorPos(originPoint, TWEEN_SPEED).SetEase(Ease.InOutBack);
    }

    void OnFreeClick()
    {
        GlobalDelegate.OnButtonClick();

        SDKMgr.CallAndroid(new MsgInfo(11, null));
    }

    void OnBuyClick()
    {
        GlobalDelegate.OnButtonClick();

        // 0 is treated as success and -1 triggers the SDK call; any other result does nothing.
        int result = PropManager.Instance.BuyThreeProp(type);

        if (result == 0) // 购买成功
        {
            // Sends the prop count message, opens the result page, then sends PROP_BUY and
            // COINS_CHANGE; the last one also reaches this page's Refresh.
            AppFacade.Instance.SendMessageCommand("PropCountChange", type);
            TTUIPage.ShowPage<GetPropPage>();
            AppFacade.Instance.SendMessageCommand("PROP_BUY", type);
            AppFacade.Instance.SendMessageCommand("COINS_CHANGE", null);
        }
        else if (result == -1)
        {
            SDKMgr.CallAndroid(new MsgInfo(11, null));
        }
    }

    void OnCloseClick()
    {
        frame.anchoredPosition = originPoint;
        // Hide, and so ResumeGame, runs only once the tween completes.
        frame.DOAnchorPos(targetPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            Hide();
        });
    }

    public void OnCoinsClick()
    {
        GlobalDelegate.OnButtonClick();
        SDKMgr.CallAndroid(new MsgInfo(11, null));
    }

    public override void Hide()
    {
        LevelManager.Instance.ResumeGame();
        base.Hide();
    }
}
}
