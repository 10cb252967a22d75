/*
 * Steps through a level's guide list one entry at a time. CheckDoGuide shows the current entry: it
 * opens the guide page, sends the guide data, turns on the grey mask, leaves only the entry's
 * input squares interactable with tips, and raises its view squares above the mask. ResetGuide
 * undoes that and moves on to the next entry, so calls must alternate; a second CheckDoGuide while
 * guiding does nothing. Init starts a new list from the first entry.
 */
using System.Collections.Generic;
using UnityEngine;
using PribeZa.UI;
using FruitGarden;

/// <summary>
/// 关卡指引管理
/// </summary>
public class LevelGuideManager : MonoBehaviour {

    private List<LevelGuideData> guideDataList;//指引数据列表

    /// <summary>
    /// Advances only in ResetGuide, so a guide shown but never reset is shown again next time.
    /// </summary>
    private int current = 0;//当前指引下标

    [SerializeField]
    private GameObject guideMask;

    /// <summary>
    /// 是否正在进行指引
    /// </summary>
    public bool guideing { get; private set; }

    public static LevelGuideManager Instance { get; private set; }

    void Awake()
    {
        // The first instance stays registered; later ones still run their own Awake but are not
        // reachable through Instance.
        if (Instance == null)
        {
            Instance = this;
        }

        // Looks the mask up by object name, replacing anything assigned in the inspector, and
        // hides it until a guide is shown.
        guideMask = GameObject.Find("GuideMask");
        guideMask.SetActive(false);
    }

    /// <summary>
    /// Restarts from the first entry and clears the guiding flag without undoing any mask or square
    /// state already on screen.
    /// </summary>
    public void Init(List<LevelGuideData> guideDataList)
    {
        this.current = 0;
        this.guideing = false;
        this.guideDataList = guideDataList;
    }

    /// <summary>
    /// 说明一次指引
    /// </summary>
    public bool CheckDoGuide()
    {
        // A null list means Init has not been called, and the guiding check stops a second guide
        // from stacking on one still shown.
        if (guideDataList == null || guideing)
        {
            return false;
        }

        // Once current reaches the list length, every later call returns false.
        if (current < guideDataList.Count)
        {
            guideing = true;
            // Sends the guiding flag as true before the page and board change.
            AppFacade.Instance.SendMessageCommand("GUIDE_STATE_CHANGED", guideing);          

            LevelGuideData guide = guideDataList[current];

            //显示指引窗体
            TTUIPage.ShowPage<GuidePage>();
            //执行指引说明
            AppFacade.Instance.SendMessageCommand("DO_GUIDE", guide);

            List<Square> allSquares = LevelManager.Instance.GetAllSquares();
            List<Square> inputSquares = GetSquares(guide.inputPoints);
            List<Square> viewSquares = GetSquares(guide.ViewPoints);

            //显示灰色遮罩
            guideMask.SetActive(true);

            //遮罩之上的格子要显示高亮
            for (int i = 0; i < allSquares.Count; i++)
            {
                Square square = allSquares[i];
                // Squares not listed as input are locked, so only the guided squares respond to
                // the player.
                if (!inputSquares.Contains(square))
                {
                    square.Interactable = false;
                }
                else 
                {
                    square.Interactable = true;
                    if (square.MiddleItem != null)
                    {
                        square.MiddleItem.ShowTips();
                    }                    
                }

                if (viewSquares.Contains(square))
                {
                    // Order 60 lifts the view squares above the grey mask so they stay visible;
                    // all other squares go back to their normal order.
                    square.SetOrder(60);
                }
                else
                {
                    square.ResetOrder();
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 消除当前的指引
    /// </summary>
    public void ResetGuide()
    {
        if (guideDataList == null || !guideing)
        {
            return;
        }

        // Uses the same entry CheckDoGuide used, then advances current so the next CheckDoGuide
        // moves to the following entry.
        if (current < guideDataList.Count)
        {
            LevelGuideData guide = guideDataList[current];
            current++;

            TTUIPage.ClosePage<GuidePage>();

            List<Square> allSquares = LevelManager.Instance.GetAllSquares();
            List<Square> inputSquares = GetSquares(guide.inputPoints);
            List<Square> viewSquares = GetSquares(guide.ViewPoints);

            guideMask.SetActive(false);

            for (int i = 0; i < inputSquares.Count; i++)
            {
                Square square = inputSquares[i];
                if (square.MiddleItem != null)
                {
                    square.MiddleItem.StopTips();                   
                }
            }

            // Unlocks and resets every square, not just the ones this entry changed.
            for (int i = 0; i < allSquares.Count; i++)
            {
                Square square = allSquares[i];
                square.Interactable = true;
                square.ResetOrder();
            }

            guideing = false;
            AppFacade.Instance.SendMessageCommand("GUIDE_STATE_CHANGED", guideing);
        }
    }

    /// <summary>
    /// 点集转格子
    /// </summary>
    List<Square> GetSquares(List<Point> points)
    {
        List<Square> results = new List<Square>();

        // A missing point list gives an empty list, so that entry locks every square and raises
        // none.
        if (points == null)
        {
            return results;
        }

        for (int i = 0; i < points.Count; i++)
        {
            // Keeps each point's order and any duplicate points.
            results.Add(LevelManager.Instance.GetSquare(points[i].x, points[i].y));
        }

        return results;
    }

    // Update is called once per frame
	void Update () 
    {
	}

    void OnDestroy()
    {
        // Clears Instance only when this object owns it, so destroying a later duplicate leaves
        // the registered manager in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
