/*
 * The level-select screen. Awake collects Level components from the LevelPage and level_ children
 * into a grid of 3 rows by LEVEL_NUM columns and creates a highlight effect. Whenever the page is
 * shown or gets "BigLevelSelect", SetLevel stamps the big level onto every Level and moves the
 * effect under the one whose RealLevel equals the saved current level. "COINS_CHANGE" redraws the
 * coin label, and "ON_BACK_PRESS" returns to LevelPage only while this page is active.
 * ADState.hasOffer toggles the free button, the coins "Add" icon and a mask.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using FruitGarden;
using PribeZa.UI;
using System.Collections.Generic;
using LuaFramework;

namespace PribeZa.UI
{
public class GameLevelPage : TTUIPage {
	/// <summary>
	/// Indexed [page, level - 1]; the first dimension is fixed at 3 and the second at
	/// Level.LEVEL_NUM.
	/// </summary>
	Level[,] levellist;
	/// <summary>
	/// Set by "BigLevelSelect" and reapplied to every Level on each Active.
	/// </summary>
	private int big_level;
	private Button back, btn_free, btn_coins;
	private GameObject EffectObj;
	private SliderControl sliderCtrl;
	private CoroutineManager corMgr;
    private Text coins_text;
    SDKManager SDKMgr;
	private string[] m_MessageList =
	{
		"BigLevelSelect",
        "COINS_CHANGE",
		"NEW_LEVEL_COMPLETE",
        "ON_BACK_PRESS"
	};

    public GameLevelPage() : base(UIType.Normal, UIMode.HideOther, UICollider.None)
    {
    }

    public override void Awake(GameObject go)
    {
        Controller.Instance.RegisterViewCommand(this, m_MessageList);

        levellist = new Level[3, Level.LEVEL_NUM];

        sliderCtrl = transform.Find("LevelRoot/Scroll View").GetComponent<SliderControl>();
        Transform level_root = transform.Find("LevelRoot/Scroll View/Viewport/Content");

        EffectObj = GameObject.Instantiate(Resources.Load<GameObject>("Effects/Common/effect_toll-gate"));
		EffectObj.SetActive (false);

		corMgr = AppFacade.Instance.GetManager<CoroutineManager>("CoroutineManager");

		// Page i is found by the name "LevelPage" + (i + 1) and slot j by "level_" + (j + 1); for
		// example i = 0, j = 2 finds LevelPage1/level_3 and sets pageNum 0 and level 3.
		for(int i=0; i<level_root.childCount; i++)
        {
			Transform pageRoot = level_root.Find("LevelPage" + (i + 1));
			for(int j = 0; j < pageRoot.childCount; j++)
            {
				Level levelCtrl = pageRoot.Find ("level_"+ (j+1)).GetComponent<Level> ();
				levelCtrl.pageNum = i;
				levelCtrl.level = j + 1;
				// big_level is still 0 here; SetLevel overwrites it later.
				levelCtrl.bigLevel = big_level;
				levellist[i, j] = levelCtrl;
			}
		}

        SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");

        back = transform.Find("Button-back").GetComponent<Button>();
        btn_free = transform.Find("Button-free").GetComponent<Button>();
        btn_coins = transform.Find("Button-coins").GetComponent<Button>();

        coins_text = btn_coins.transform.Find("Text").GetComponent<Text>();

        back.onClick.AddListener(OnBackClick);
        btn_free.onClick.AddListener(OnFreeClick);
        btn_coins.onClick.AddListener(OnCoinsClick);
    }

	public override void Refresh ()
	{
		base.Refresh ();
        coins_text.text = InitScript.GetCoinsCount().ToString();
    }

	void SetLevel(int bigLevel)
    {
        big_level = bigLevel;
        int curLevel = InitScript.GetCurrentLevel();

        // foreach over a 2D array visits every cell row by row; if several items matched, the
        // effect would end under the last one visited.
        foreach (Level item in levellist)
        {
            item.bigLevel = big_level;

            if (curLevel == item.RealLevel)
            {
                EffectObj.SetActive(true);
                // Reparenting and then zeroing anchoredPosition places the effect at that level's
                // anchor.
                EffectObj.transform.SetParent(item.transform);
                ((RectTransform)EffectObj.transform).anchoredPosition = Vector2.zero;
            }
        }
    }  

	public override void OnMessage (IMessage message)
	{
        switch (message.Name) {
        case "BigLevelSelect":
            big_level = (int)message.Body;
            SetLevel(big_level);
            AdjustSite();
            break;
        case "COINS_CHANGE":
            Refresh();
            break;
        case "ON_BACK_PRESS":
            // A back press is ignored while this page's object is inactive.
            if (gameObject.activeSelf)
            {
                OnBackClick();
            }
            break;
        }
    }

	private void AdjustSite()
    {

    }

	public override void Active ()
	{
		LevelManager.Instance.GameState = GameState.GAME_LEVEL_PAGE;
		base.Active ();

		SetLevel (big_level);

        // With an offer, the free button and the Add icon are shown and the mask is hidden;
        // without one, the reverse.
        if (ADState.hasOffer)
        {
            btn_free.gameObject.SetActive(true);
            btn_coins.transform.Find("Add").gameObject.SetActive(true);

            transform.Find("mask").gameObject.SetActive(false);

        }
        else
        {
            btn_free.gameObject.SetActive(false);
            btn_coins.transform.Find("Add").gameObject.SetActive(false);

            transform.Find("mask").gameObject.SetActive(true);
        }
	}

	IEnumerator ShowGameLevel(int index)
    {
		if (levellist == null) {
			yield return null;
		}
		// Hides every level in the row, then shows them one by one, 0.1 seconds apart.
		for (int j = 0; j < Level.LEVEL_NUM; j++)
        {
			levellist [index, j].gameObject.SetActive (false);
		}
		for (int i = 0; i < Level.LEVEL_NUM; i++)
        {
			levellist [index, i].gameObject.SetActive (true);
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Hides this page before LevelPage is shown.
	/// </summary>
	private void OnBackClick()
	{
        Hide();
        GlobalDelegate.OnButtonClick();

        TTUIPage.ShowPage<LevelPage>();
	}

    void OnFreeClick()
    {
        GlobalDelegate.OnButtonClick();
        SDKMgr.CallAndroid(new MsgInfo(11, null));
    }

    void OnCoinsClick()
    {
        GlobalDelegate.OnButtonClick();
        SDKMgr.CallAndroid(new MsgInfo(11, null));
    }
}
}
