/*
 * Keeps prop stock in PlayerPrefs and handles buying props, spending them and choosing the prop in
 * use. Stock for each PropType is an int stored under the type name plus count, and prices come
 * from PropPrice by enum index. Coins go through InitScript, and each purchase or use is reported
 * through SDKManager. The first instance to wake becomes Instance and clears it when destroyed.
 */
using FruitGarden;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 道具管理类
/// </summary>
public class PropManager : MonoBehaviour
{
    /// <summary>
    /// GetPrice and BuyThreeProp index this by (int)PropType, so only enum values 0 to 3 have a
    /// price.
    /// </summary>
    public static int[] PropPrice = { 0, 100, 150, 200 };

    private PropType _type;
    private Camera mainCamera;
    public static PropManager Instance
    {
        get {
            return _instance;
        }
        


    }
    private static PropManager _instance;

    /// <summary>
    /// 当前道具类型
    /// </summary>
    public PropType Type
    {
        get
        {
            return _type;
        }

        set
        {
            _type = value;
            switch (value)
            {
                case PropType.NONE:
                    break;
                case PropType.HAMMER:
                    break;
                case PropType.CROSS:
                    break;
                case PropType.COLORFUL:
                    break;
                default:
                    break;
            }
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        Type = PropType.NONE;
        mainCamera = Camera.main;



    }
    void Update()
    {
    }

    /// <summary>
    /// 获取道具数量
    /// </summary>
    public int GetPropCount(PropType type)
    {
        // The key is the enum name plus count; for example, HAMMER gives HAMMERcount. Unset keys
        // read as 0.
        return PlayerPrefs.GetInt(type.ToString() + "count", 0);
    }


    /// <summary>
    /// 获取道具价格
    /// </summary>
    public int GetPrice(PropType type)
    {
        return PropPrice[(int)type];
    }


    /// <summary>
    /// 购买道具
    /// </summary>
    public int BuyThreeProp(PropType type)
    {
        // Returns 0 on success, 1 when stock would reach 100, and -1 when coins fall short. For
        // example, a price of 100 needs 300 coins; with 97 in stock, 97 + 3 = 100 is not below
        // 100, so it returns 1 and nothing is charged.
        int count = InitScript.GetCoinsCount();
        
        if (count >= PropPrice[(int)type]*3)
        {
            int pricount = GetPropCount(type);

            if (pricount+3 < 100)
            {
                PlayerPrefs.SetInt(type.ToString() + "count", pricount+3 );
                InitScript.AddCoinsCount(-PropPrice[(int)type] * 3);

                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(35,new ConsumeData(type.ToString(),GetPrice(type)*3,3)));

                return 0;
            }
            else
            {
                return 1;
            }
        }
        else
        {
            return -1;

        }
    }


    /// <summary>
    /// 使用道具
    /// </summary>
    public void SetUsingProp(PropType type)
    {
        if (type == PropType.NONE)
        {
            // Raises the main camera's depth while a prop is chosen; Unity draws higher-depth
            // cameras over lower ones. _type is written directly, so the Type setter does not run,
            // and then listeners are told the new type.
            mainCamera.depth = -1;
        }
        else
        {
            mainCamera.depth = 100;
        }
        _type = type;
        AppFacade.Instance.SendMessageCommand("PROP_USING_STATE_CHANGE", type);

    }

    /// <summary>
    /// 使用道具
    /// </summary>
    public bool SpendProp(PropType type)
    {



        int pricount = GetPropCount(type);

        // Stock never goes below zero: with none left, nothing is written or reported and false is
        // returned.
        if (pricount > 0)
        {
            PlayerPrefs.SetInt(type.ToString() + "count", pricount - 1);
            AppFacade.Instance.SendMessageCommand("PropCountChange", null);

            AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(34, new ConsumeData(type.ToString(), GetPrice(type) , 1)));

            return true;
        }
        else
        {
            return false;
        }

    }


    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }


}
