/*
 * Popup that hides the other pages. It shows either a purchased prop icon or a coin reward count,
 * depending on which message came last. A click anywhere on the trigger object closes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using FruitGarden;

namespace PribeZa.UI
{
	public class GetPropPage : TTUIPage
	{
		GameObject propRoot;
		GameObject coinsRoot;

		//道具
		GameObject hammer;
		GameObject cross;
		GameObject colorful;
		Text coins_text;

		/// <summary>
		/// The click catcher. Awake adds an EventTrigger to it at runtime, with one PointerClick
		/// entry wired to OnPointerClick.
		/// </summary>
		GameObject triggerObj;

		string[] m_MessageList = new string[]{
									"PROP_BUY",
                                    "ON_TASK_REWARD"
		                      };

		public GetPropPage() : base(UIType.PopUp, UIMode.HideOther, UICollider.None)
		{
			
		}

		public override void Awake(GameObject go)
		{
			Controller.Instance.RegisterViewCommand(this, m_MessageList);


			propRoot = transform.Find("PropRoot").gameObject;
			coinsRoot = transform.Find("CoinsRoot").gameObject;

			// Both content roots start hidden until a message tells the page which one to show.
			propRoot.SetActive(false);
			coinsRoot.SetActive(false);

			hammer = transform.Find("PropRoot/hammer").gameObject;
			cross = transform.Find("PropRoot/cross").gameObject;
			colorful = transform.Find("PropRoot/colorful").gameObject;

			coins_text = coinsRoot.transform.Find("coins/Text").GetComponent<Text>();

			triggerObj = transform.Find("trigger").gameObject;

			//添加trigger

			EventTrigger t = triggerObj.AddComponent<EventTrigger>();

			EventTrigger.Entry e = new EventTrigger.Entry();

			e.eventID = EventTriggerType.PointerClick;

			e.callback.AddListener(OnPointerClick);

			t.triggers.Add(e);
		}

		public override void OnMessage(IMessage message)
		{
			switch(message.Name)
			{
                case "PROP_BUY":
                    // Expects a PropType in the message body. A type other than the three handled
                    // here leaves the icons as they were last set.
                    var type = (PropType)message.Body;
                    propRoot.SetActive(true);
                    coinsRoot.SetActive(false);

                    if(type == PropType.HAMMER)
                    {
                        hammer.SetActive(true);
                        cross.SetActive(false);
                        colorful.SetActive(false);
                    }
                    else if(type == PropType.CROSS)
                    {
                        hammer.SetActive(false);
                        cross.SetActive(true);
                        colorful.SetActive(false);
                    }
                    else if(type == PropType.COLORFUL)
                    {
                        hammer.SetActive(false);
                        cross.SetActive(false);
                        colorful.SetActive(true);
                    }

                    break;
				case "ON_TASK_REWARD":
					// Expects an SDKData body. Its intValue becomes the coin count shown, so 50
					// displays as "50".
					var data = (SDKData)message.Body;

					propRoot.SetActive(false);
					coinsRoot.SetActive(true);

					coins_text.text = data.intValue.ToString();

					break;
			}
		}

		public override void Active()
		{
			base.Active();
		}

		/// <summary>
		/// Any click on the trigger closes the popup. No other state is reset, so the next message
		/// must set the contents again.
		/// </summary>
		public void OnPointerClick(BaseEventData data)
		{
			Hide();
		}
	}
}
