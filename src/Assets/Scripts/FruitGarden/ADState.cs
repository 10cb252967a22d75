/*
 * Holds ad-feature availability flags as public static fields, each exposed through a property.
 * Reading a property first sends a request through SDKManager's CallAndroid, then returns the
 * field's value at that moment.
 */
using UnityEngine;

namespace FruitGarden
{
    /// <summary>
    /// 广告参数
    /// </summary>
    public static class ADState
    {
        /// <summary>
        /// The fields are public and writable, so code outside this class can store the values the
        /// properties return.
        /// </summary>
        public static bool _hasNative = false;
        public static bool _hasInterstitialGift = false;
        public static bool _hasVideo = false;
        public static bool _hasMore = false;
        public static bool _hasOffer = false;
        /// <summary>
        ///  false:Use old Home Banner ad  true:Use credential Ad
        /// </summary>
        public static bool hasNative
        {
            get
            {
                // Native, video and interstitial gift use MsgInfo requests, while hasMore and
                // hasOffer pass a bare code to another CallAndroid overload.
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(24, null));
                return _hasNative;
            }
        }
        /// <summary>
        /// is there a video?
        /// </summary>
        public static bool hasVideo
        {
            get
            {
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(26, null));
                return _hasVideo;
            }
        }


        /// <summary>
        /// is there a InterstitialGift?
        /// </summary>
        public static bool hasInterstitialGift
        {
            get
            {
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(27, null));
                return _hasInterstitialGift;
            }
        }
        /// <summary>
        /// is there a More   Button?
        /// </summary>
        public static bool hasMore
        {
            get
            {
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(31);
                return _hasMore;
            }
        }
        /// <summary>
        /// is there a Offer?
        /// </summary>
        public static bool hasOffer
        {
            get
            {
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(32);
                return _hasOffer;
            }
        }
        /// <summary>
        /// Its only effect is to send the five requests, in the order more, native, video,
        /// interstitial gift, offer.
        /// </summary>
        public static void Init()
        {

            if (hasMore)
            {

            }
            if (hasNative)
            {

            }
            //GameAd
            if (hasVideo)
            {
            }
            //广告SDK 检测弹窗是否存在
            if (hasInterstitialGift)
            {
            }
            if (hasOffer)
            {

            }
        }
    }
}
