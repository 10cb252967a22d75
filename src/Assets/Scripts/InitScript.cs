/*
 * Keeps player progress in PlayerPrefs under fixed string keys, with per-level values stored by
 * appending the level number to a key. Init must run first: it seeds defaults on first launch,
 * fetches the SDK manager, and sets MaxLevel and CurrentLevel. LevelComplete then uses these to
 * unlock the next level and keep the best stars and score. The other methods read or set coins and
 * the flags for first play and rating prompts.
 */
using UnityEngine;
using LuaFramework;
using FruitGarden;

/// <summary>
/// Result of one finished level, passed to LevelComplete.
/// </summary>
public class LevelCompleteData
{
    public int level;
    public int starCount;
    public int score;

    public LevelCompleteData(int level, int starCount, int score)
    {
        this.level = level;
        this.starCount = starCount;
        this.score = score;
    }
}

public static class InitScript
{
    //是否第一次运行的Key，value为"1"表示是
    public const string FIRST_LAUNCH = "/FIRST_LAUNCH/";
    //是否第一次玩的Key，value为"1"表示是
    public const string FIRST_PLAY = "/FIRST_PLAY/";
    //第level关获得的星星数目对应的Key
    public const string STAR_COUNT = "/START_COUNT/";
    //当前关卡对应的Key
    public const string CURRENT_LEVEL = "/CURRENT_LEVEL/";
    //第level关中获取的分数对应的Key
    public const string SCORE = "/SCORE/";
    //当MAX_LEVEL对应的value等于-1时，表示尚未计算关卡总数，
    //这时需要另外计算，否则和value表示该游戏的关卡总数
    public const string MAX_LEVEL = "/MAX_LEVEL/";
    /// <summary>
    /// Stored coin balance, seeded from AppConst on first launch and kept at 0 or above by
    /// AddCoinsCount.
    /// </summary>
    public const string COINS = "/COINS/";
    //"1"表示第level关评过分，不弹了，否则还弹
    public const string SHOW_RATE = "/SHOW_RATE/";
    //"1"表示本次是游戏的第一次弹出评分框，否则不是
    public const string FIRST_SHOW_RATE = "/FIRST_SHOW_RATE/";

    /// <summary>
    /// Starts at 1, but Init replaces it with the stored or counted level total.
    /// </summary>
    public static int MaxLevel = 1;
    public static int CurrentLevel;
    public static SDKManager SDKMgr;

    /**
     * 初始化脚本，如果第一次运行该游戏，初始化为0.0.0，1，1，并将value为-1
     * 的MAX_LEVEL设置为该游戏的实际关卡数
     */
    public static void Init()
    {
        // A missing key returns -1, which marks the first launch.
        int firstLaunch = PlayerPrefs.GetInt(FIRST_LAUNCH, -1);
        if (firstLaunch < 0)
        {
            //第一次启动游戏
            PlayerPrefs.SetInt(FIRST_LAUNCH, 1);
            // STAR_COUNT + 1 forms the key for level 1, since string + int appends the number's
            // text.
            PlayerPrefs.SetInt(STAR_COUNT + 1, 0);
            PlayerPrefs.SetInt(SCORE + 1, 0);
            PlayerPrefs.SetInt(CURRENT_LEVEL, 1);

            PlayerPrefs.SetInt(COINS, AppConst.CoinCount);
            // Each prop count's key is the PropType value's string form followed by count.
            PlayerPrefs.SetInt(PropType.HAMMER + "count", AppConst.Prop1Count);
            PlayerPrefs.SetInt(PropType.CROSS + "count", AppConst.Prop2Count);
            PlayerPrefs.SetInt(PropType.COLORFUL + "count", AppConst.Prop3Count);
        }

        SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
        MaxLevel = PlayerPrefs.GetInt(MAX_LEVEL, -1);
        if (MaxLevel == -1)
        {
            //计算关卡数
            int i = 1;
            // Counts consecutive Levels/1, Levels/2 and so on. For example, if 1 to 30 load and 31
            // does not, i ends at 31 and MaxLevel is 30.
            while (Resources.Load ("Levels/" + i) != null) {
                i++;
            }
            MaxLevel = i - 1;
        }
        CurrentLevel = PlayerPrefs.GetInt(CURRENT_LEVEL, 1);
    }

    public static bool CheckFirstPlay()
    {
        int firstplay = PlayerPrefs.GetInt(FIRST_PLAY, 0);
        return firstplay == 0;
    }

    public static void SetFirstPlay() {
        PlayerPrefs.SetInt(FIRST_PLAY, 1);
    }

    /**
     * 如果FIRST_SHOW_RATE对应的value为“1"表示之前已经弹过评分，这一次不是第一次，
     * 否则是第一次弹评分
     */
    public static bool CheckFirstShowRate()
    {
        return PlayerPrefs.GetInt(FIRST_SHOW_RATE, 0) == 0;
    }

    public static void SetFirstShowRate()
    {
        PlayerPrefs.SetInt(FIRST_SHOW_RATE, 1);
    }

    /**
     * 如果SHOW_RATE + level对应的value是“1”，那么表示之前已经弹出过评分框了，
     * 这一次不是第一次弹出
     * 如果是“0”，那么这一次是第一次弹出评分框
     */
    public static bool CheckShowRate(int level)
    {
        return PlayerPrefs.GetInt(SHOW_RATE + level, 0) == 0;
    }

    public static void SetShowRate(int level)
    {
        PlayerPrefs.SetInt(SHOW_RATE + level, 1);
    }

    /**
     * 如果当前的关卡大于该游戏的最大关卡数，那么这个游戏已经通过了，
     * 这时什么都不用做
     * 如果玩家是第一次玩这个关卡，就将完成数据上传，并且将当前关卡数加上1，
     * 表示已经可以玩下一关，并将下一关的星星数和分数设置为0
     * 如果该玩家的得分大于之前保存的分数，那么就修改该玩家在当前关卡中的分数
     * 如果玩家的星星数比保存的星星树大，那么就修改该玩家在当前关卡中的星级数
     */
    //参数：包含当前的关卡数，星数，分数
    public static void LevelComplete(LevelCompleteData data)
    {
        if (data.level > MaxLevel)
            return;
        // Only finishing the highest unlocked level, or one beyond it, advances progress;
        // replaying an earlier level goes straight to the best-score checks.
        if (CurrentLevel <= data.level)
        {
            SDKData levelCountSDKData = new SDKData();
            levelCountSDKData.ID = (int)MsgType.LEVEL_COUNT;
            // Reports the level count before it advances.
            levelCountSDKData.intValue = CurrentLevel;
            //用于SDK统计关卡计数
            SDKMgr.CallAndroid(new MsgInfo(levelCountSDKData.ID, levelCountSDKData));
            // The next level is unlocked and its stars and score are zeroed; for example,
            // finishing level 4 sets CurrentLevel to 5.
            CurrentLevel = data.level + 1;
            PlayerPrefs.SetInt(CURRENT_LEVEL, CurrentLevel);
            PlayerPrefs.SetInt(STAR_COUNT + CurrentLevel, 0);
            PlayerPrefs.SetInt(SCORE + CurrentLevel, 0);
        }
        int starCount = PlayerPrefs.GetInt(STAR_COUNT + data.level, 0);// 如果之前保存过该关卡的星星数， 则不做改变
        int score = PlayerPrefs.GetInt(SCORE + data.level, 0);// 如果之前保存过该关卡的分数， 则不做改变 
        if (data.starCount > starCount)// 该玩家玩该关卡的星星数比以前的多， 则进行修改 
        {
            PlayerPrefs.SetInt(STAR_COUNT + data.level, data.starCount);
        }
        if (data.score > score)// 该玩家的分数比以前的高， 则进行修改 
        {
            PlayerPrefs.SetInt(SCORE + data.level, data.score);
        }
    }

    public static int GetCurrentLevel()
    {
        return PlayerPrefs.GetInt(CURRENT_LEVEL, 1);
    }

    public static int GetCoinsCount()
    {
        return PlayerPrefs.GetInt(COINS, 0);
    }

    public static void AddCoinsCount(int coins)
    {
        int coinsCount = GetCoinsCount();
        coinsCount += coins;
        // Negative amounts spend coins, and the balance is clamped at 0, so spending 50 from 30
        // leaves 0.
        if (coinsCount < 0)
        {
            coinsCount = 0;
        }
        PlayerPrefs.SetInt(COINS, coinsCount);
    }

    public static int GetStarCount(int level)
    {
        // Returns -1 for a level with no saved stars, unlike LevelComplete's default of 0.
        return PlayerPrefs.GetInt(STAR_COUNT + level, -1);
    }

    public static int GetScore(int level)
    {
        return PlayerPrefs.GetInt(SCORE + level, -1);
    }
}
