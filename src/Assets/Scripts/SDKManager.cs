/*
 * Bridges the game and the Android side. Awake looks up the Java classes only on Android and
 * swallows any failure, leaving androidCall null so that CallAndroid then sends nothing.
 * OnSDKMessage parses incoming JSON into SDKData and dispatches on ID to coin rewards, message
 * commands that carry the whole payload, or ADState flags. CallAndroid sends an id, plus the
 * payload serialised to JSON when there is one, through the static UnityCall method.
 */
using UnityEngine;
using FruitGarden;
using Newtonsoft.Json;
using System;
using LuaFramework;
using PribeZa.UI;

/// <summary>
/// Json.NET fills these fields from JSON keys of the same name and serialises them back the same
/// way in CallAndroid.
/// </summary>
public class SDKData
{
    public int ID;
    public int Resp;
    public int intValue;

}

public class SDKManager : Manager
{

    //正常类库
    private AndroidJavaClass unityPlayer;
    private AndroidJavaObject currentActivity;
    private AndroidJavaClass androidCall;


    void Awake()
    {
        // On other platforms, all three fields stay null.
        if (Application.platform == RuntimePlatform.Android)
        {            //实例化Android的接口
            try
            {
                unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

                currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                androidCall = new AndroidJavaClass("com.unity3d.android.CallMethod");

            }
            catch (Exception)
            {
            }
        }



    }

    private void OnSDKMessage(string jsonString)
    {
        
        Debug.Log("jsonString:" + jsonString);
        try
        {
            // Malformed JSON throws and lands in the catch; so does a literal null payload,
            // because msg is then null.
            SDKData msg = JsonConvert.DeserializeObject<SDKData>(jsonString);
            switch (msg.ID)
            {
                case 20:     //消息任务奖励
                    // Adds msg.intValue coins before showing the page, then forwards the whole
                    // message and broadcasts COINS_CHANGE with no payload.
                    InitScript.AddCoinsCount(msg.intValue);
                    TTUIPage.ShowPage<GetPropPage>();
                    AppFacade.Instance.SendMessageCommand("ON_TASK_REWARD", msg);
                    AppFacade.Instance.SendMessageCommand("COINS_CHANGE", null);


                    break;
                case 21:     //前置延时跳转广告播放完成
                    AppFacade.Instance.SendMessageCommand("InterstitialGiftResp", msg);

                    break;
                case 22:     //视频广告播放结果

                    AppFacade.Instance.SendMessageCommand("VIDEO_RESP", msg);

                    break;
                case 24:     //原生广告广告是否正常显示
                    // 1 sets the flag, 0 clears it, and any other value leaves it unchanged; the
                    // cases below follow the same rule for their own flags.
                    if (msg.intValue == 0)
                    {
                        ADState._hasNative = false;
                    }
                    else if(msg.intValue == 1)
                    {
                        ADState._hasNative = true;
                    }
                    break;
                case 26:     //是否可以播放视频广告
                    if (msg.intValue == 0)
                    {
                        ADState._hasVideo = false;
                    }
                    else if (msg.intValue == 1)
                    {
                        ADState._hasVideo = true;
                    }
                    break;
                case 27:     //是否可以播放前置延时跳转广告
                    if (msg.intValue == 0)
                    {
                        ADState._hasInterstitialGift = false;
                    }
                    else if (msg.intValue == 1)
                    {
                        ADState._hasInterstitialGift = true;
                    }
                    break;
                case 31:     //更多广告的是否可用
                    if (msg.intValue == 0)
                    {
                        ADState._hasMore = false;
                    }
                    else if (msg.intValue == 1)
                    {
                        ADState._hasMore = true;
                    }
                    break;
                case 32:     //灵活推荐的是否可用
                    if (msg.intValue == 0)
                    {
                        ADState._hasOffer = false;
                    }
                    else if (msg.intValue == 1)
                    {
                        ADState._hasOffer = true;
                    }
                    break;
                // Unknown IDs are ignored.
                default:
                    break;
            }



        }
        catch (Exception e)
        {
            // Only the stack trace is logged, not the exception message.
            Debug.LogError(e.StackTrace);

        }



    }





    /// <summary>       
    /// 发送消息到Android
    /// </summary>
    public void CallAndroid(int id)
    {
        CallAndroid(new MsgInfo(id, null));
    }

    public void CallAndroid(MsgInfo info)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (androidCall != null)
            {
                // Without a payload, only the id is passed; otherwise the JSON string goes as a
                // second argument.
                if (info.data == null)
                {

                    androidCall.CallStatic("UnityCall", info.id);

                }
                else
                {


                    try
                    {
                        // Ids 34 and 35, as sent by PropManager, carry ConsumeData, and every
                        // other payload is cast to SDKData. A payload of any other type throws
                        // InvalidCastException, which the empty catch absorbs, so nothing is sent.
                        if (info.id == 35 || info.id == 34)
                        {
                            ConsumeData data = (ConsumeData)info.data;
                            string resp = JsonConvert.SerializeObject(data);

                            androidCall.CallStatic("UnityCall", info.id, resp);
                        }
                        else
                        {
                            SDKData data = (SDKData)info.data;
                            string resp = JsonConvert.SerializeObject(data);

                            androidCall.CallStatic("UnityCall", info.id, resp);
                        }

                    }
                    catch (Exception)
                    {
                    }
                }

            }
        }

    }
}
