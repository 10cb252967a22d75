/*
 * Pre-level gift screen. READY_START_GAME stores the level info and shows its label. Active resets
 * the frame to the unopened gift and slides it in. Opening the gift is allowed only when an
 * interstitial gift is available or when running in the editor, and it then picks a random reward
 * into LevelManager.GiftData. Closing or playing slides the frame out and starts the stored level,
 * so READY_START_GAME must arrive before either button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using Spine.Unity;
using Spine;
using FruitGarden;

namespace PribeZa.UI
{
	public class GiftPage : TTUIPage
	{
		UnityEngine.UI.Button button_get, button_close, button_play;

        UnityEngine.UI.Button button_gift;

		Text level_text;

        GameObject giftEffect;

		SDKManager m_SDKMgr;

		SkeletonGraphic giftSpine;

		RectTransform frame;

		Transform prop;

		/// <summary>
		/// The frame slides between its layout position and a point with the same x at y 800.
		/// </summary>
		Vector2 originPoint, targetPoint;

		LevelInfo levelInfo;

		string[] m_MessageList = new string[]{
									"READY_START_GAME",
									"InterstitialGiftResp"
		                      };

		public GiftPage() : base(UIType.Normal, UIMode.HideOther, UICollider.None)
		{
			
		}

		public override void Awake(GameObject go)
		{
			frame = transform.Find("Frame") as RectTransform;

			button_get = transform.Find("Frame/Button-Get").GetComponent<UnityEngine.UI.Button>();

			button_close = transform.Find("Frame/Button-Close").GetComponent<UnityEngine.UI.Button>();

			button_play = transform.Find("Frame/Button-Play").GetComponent<UnityEngine.UI.Button>();

            button_gift = transform.Find("Frame/Gift_btn").GetComponent<UnityEngine.UI.Button>();

			level_text = transform.Find("Frame/LevelText").GetComponent<Text>();

			prop = transform.Find("Frame/Prop");

			giftSpine = transform.Find("Frame/Gift").GetComponent<SkeletonGraphic>();

            giftEffect = transform.Find("Frame/effect_lihe").gameObject;

            giftEffect.SetActive(false);

			button_get.onClick.AddListener(OnGetClick);

			button_close.onClick.AddListener(OnCloseClick);

			button_play.onClick.AddListener(OnPlayClick);

            button_gift.onClick.AddListener(OnGiftClick);

			originPoint = frame.anchoredPosition;

			// A Vector3 is built here and its z is dropped when it is assigned to the Vector2
			// field.
			targetPoint = new Vector3(originPoint.x, 800f);

			m_SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
			Controller.Instance.RegisterViewCommand(this, m_MessageList);
		}

		public override void OnMessage(IMessage message)
		{
			switch(message.Name)
			{
				case "READY_START_GAME":
					levelInfo = (LevelInfo)message.Body;
                    // The big level is shown as one-based and the small level as stored: big 0,
                    // small 5 reads "1-5".
                    level_text.text = (levelInfo.big_level+1) + "-" + levelInfo.small_level;
					break;
				case "InterstitialGiftResp":
					// The body is cast but not used, so this message has no visible effect.
					var data = (SDKData)message.Body;
					
					break;
			}
		}

		public override void Active()
		{
			// Restores the unopened state: the gift spine and Get button are shown, while the
			// prop, effect and Play button are hidden.
			button_gift.interactable = true;

			button_get.gameObject.SetActive(true);
			button_play.gameObject.SetActive(false);

			giftSpine.gameObject.SetActive(true);
			prop.gameObject.SetActive(false);
            
            giftEffect.SetActive(false);

			frame.anchoredPosition = targetPoint;

			frame.DOAnchorPos(originPoint, TWEEN_SPEED).SetEase(Ease.InOutBack);

			// The base Active runs after the slide tween is started.
			base.Active();
			GlobalDelegate.OnPageShow.Invoke(this);
		}

		void OnGetClick()
		{
			// If neither condition holds, the click only plays the button feedback and nothing is
			// granted.
			if(ADState.hasInterstitialGift || Application.isEditor)
			{
				m_SDKMgr.CallAndroid(new MsgInfo(1, null));

				GetGift();

				// GetGift has already hidden the Get button. Turning off the gift button blocks a
				// second grant until Active resets it.
				button_gift.interactable = false;
			}

			GlobalDelegate.OnButtonClick();
		}

        /// <summary>
        /// Tapping the gift itself behaves exactly like the Get button.
        /// </summary>
        void OnGiftClick()
        {
            OnGetClick();
        }

		void GetGift()
		{
			button_play.gameObject.SetActive(true);
			button_get.gameObject.SetActive(false);

			giftSpine.gameObject.SetActive(false);
			prop.gameObject.SetActive(true);
            
            giftEffect.SetActive(true);

			int giftType = 0;

			int giftColor = 0;

			// Random.Range with ints excludes the upper bound, so the value is 0 to 99. That gives
			// type 1 for 0 to 24, type 2 for 25 to 49, type 7 for 50 to 79 and type 8 for 80 to
			// 99. For example, 60 gives type 7 and shows the bomb.
			int random = UnityEngine.Random.Range(0, 100);

			if(random < 25)
			{
				giftType = 1;
			}
			else if(random < 50)
			{
				giftType = 2;
			}
			else if(random < 80)
			{
				giftType = 7;
			}
			else
			{
				giftType = 8;
			}

			// Types 1 and 2 both show the stripe icon.
			if(giftType == 1 || giftType == 2)
			{
				prop.Find("stripe").gameObject.SetActive(true);

				prop.Find("bomb").gameObject.SetActive(false);

                prop.Find("colorful").gameObject.SetActive(false);
			}
			else if(giftType == 7)
			{
				prop.Find("stripe").gameObject.SetActive(false);

				prop.Find("bomb").gameObject.SetActive(true);

                prop.Find("colorful").gameObject.SetActive(false);
			}
			else if(giftType == 8)
			{
				prop.Find("stripe").gameObject.SetActive(false);

				prop.Find("bomb").gameObject.SetActive(false);

                prop.Find("colorful").gameObject.SetActive(true);
			}

			// The chosen type goes into GiftData with color 0 and count 1.
			LevelManager.Instance.GiftData = new BaseItemData(giftType,giftColor,1);
		}

		void OnPlayClick()
		{
			OnCloseClick();
		}

		void OnCloseClick()
		{
			GlobalDelegate.OnPageHide.Invoke(this);
			GlobalDelegate.OnButtonClick();

			frame.anchoredPosition = originPoint;

			frame.DOAnchorPos(targetPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(()=>{
				// Depends on levelInfo from READY_START_GAME. If that message never arrived,
				// levelInfo is null and this callback throws.
				LevelManager.Instance.StartGame(levelInfo.data);

				ShowPage<GamePlayPage>();

				Hide();
			});
		}
	}
}
