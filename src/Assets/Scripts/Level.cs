/*
 * Drives one level-select button: the button's number comes from its slot, page and group, and
 * setting bigLevel refreshes its label, lock state and stars against the player's progress from
 * InitScript. Awake must run before bigLevel is set, because the setter uses the text, lock and
 * star objects that Awake finds. A click starts the computed level and closes the level page.
 */
using UnityEngine;
using UnityEngine.UI;
using LuaFramework;
using PribeZa.UI;
using FruitGarden;

public class Level : MonoBehaviour
{
    public Sprite LevelLock;
    /// <summary>
    /// Holds four sprites; nothing in this class reads LevelLock or LevelStars.
    /// </summary>
    public Sprite[] LevelStars = new Sprite[4];

    public const int LEVEL_NUM = 16;//一页关卡数量
    [SerializeField]
    private int m_bigLevel;//特殊关卡组号
    public int pageNum;//第几页
    private int m_Level;//第几关

    private Button button;
    private Text numberText;
    private GameObject lockObj;
    private GameObject[] starObjs;

    public int level
    {
        get { return m_Level; }
        set { m_Level = value; }
    }

    //是否解锁该关卡
    public bool IsLock
    {
        get { return RealLevel > InitScript.GetCurrentLevel(); }
    }

    //获得关卡编号
    public int RealLevel
    {
        // Each page holds 16 levels and each group spans 48, so slot 3 on page 1 of group 2 gives
        // 3 + 16 + 96 = 115.
        get { return m_Level + pageNum * LEVEL_NUM + m_bigLevel * 48; }
    }

    public int bigLevel
    {
        get { return m_bigLevel; }
        set 
        {
            // Uses the incoming value rather than m_bigLevel, so the label and lock match the new
            // group before the field is stored.
            int realLevel = m_Level + pageNum * LEVEL_NUM + value * 48;

            numberText.text = realLevel.ToString(); 

            m_bigLevel = value;
            // In debug mode only the number is updated, so lock and star visuals keep whatever
            // state they had.
            if (!AppConst.LevelDebugMode)
            {
                if (realLevel > InitScript.GetCurrentLevel())
                {
                    lockObj.SetActive(true);
                    button.interactable = false;
                    // Two parents up from the first star is the whole star group, so a locked
                    // level hides all its stars at once.
                    starObjs[0].transform.parent.parent.gameObject.SetActive(false);
                }
                else
                {
                    lockObj.SetActive(false);
                    button.interactable = true;
                    starObjs[0].transform.parent.parent.gameObject.SetActive(true);
                }

                // Star i is shown when the count exceeds i, so a count of 2 shows the first two
                // and hides the third; at least three star children are required.
                int starCount = InitScript.GetStarCount(realLevel);

                bool isStar = starCount > 0 ? true : false;
                starObjs[0].SetActive(isStar);
                isStar = starCount > 1 ? true : false;
                starObjs[1].SetActive(isStar);
                isStar = starCount > 2 ? true : false;
                starObjs[2].SetActive(isStar);
            }
        }
    }

    void Awake()
    {
        numberText = transform.Find("number").GetComponent<Text>();
        lockObj = transform.Find("lock").gameObject;

        button = transform.GetComponent<Button>();
        button.onClick.AddListener(OnButtonClick);

        Transform stars = transform.Find("Stars");
        // The array length follows the number of children under "Stars", and each child must hold
        // a "show" object at "star1/show", "star2/show" and so on.
        starObjs = new GameObject[stars.childCount];
        for (int i = 0; i < stars.childCount; i++)
        {
            starObjs[i] = stars.Find("star" + (i + 1) + "/show").gameObject;
        }
    }

    /// <summary>
    /// 关卡按钮
    /// </summary>
    void OnButtonClick()
    {
        GlobalDelegate.OnButtonClick.Invoke();

        // Same formula as RealLevel, read through the bigLevel getter.
        int realLevel = m_Level + pageNum * LEVEL_NUM + bigLevel * 48;
        AppFacade.Instance.SendMessageCommand("StartGame", realLevel);
        
        TTUIPage.ClosePage<GameLevelPage>();
    }
}
