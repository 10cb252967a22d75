/*
 * Tutorial popup. Each DO_GUIDE message moves the frame and swaps in a picture and a caption
 * loaded by name.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using PribeZa.UI;

namespace PribeZa.UI
{
	public class GuidePage : TTUIPage
	{
		RectTransform frame;

		Image content,text;

		string[] m_MessageList = new string[]
                              {
									"DO_GUIDE"
		                      };

		public GuidePage()
		:base(UIType.Normal, UIMode.DoNothing, UICollider.None){}

		public override void Awake(GameObject go)
		{
			Controller.Instance.RegisterViewCommand(this,m_MessageList);

			frame = (RectTransform)transform.Find("Frame");

			content = transform.Find("Frame/Content").GetComponent<Image>();

			text = transform.Find("Frame/Text").GetComponent<Image>();
		}

		public override void OnMessage(IMessage message)
		{
			
			switch(message.Name)
			{
				 case("DO_GUIDE"):

						LevelGuideData data = (LevelGuideData)message.Body;

						// The frame's anchored position is set from the guide data's pagePoint,
						// using only x and y.
						frame.anchoredPosition = new Vector2(data.pagePoint.x,data.pagePoint.y);
						// Image names are loaded from Resources under "Textures/". Resources.Load
						// returns null for a missing name, which leaves the image blank.
						// SetNativeSize resizes it to the sprite.
						content.sprite = Resources.Load<Sprite>("Textures/"+data.imageUrl);
						content.SetNativeSize();

						text.sprite = Resources.Load<Sprite>("Textures/"+data.textUrl);
						text.SetNativeSize();


				 break;
			}
		}

		public override void Active()
		{
			base.Active();
		}

		void OnFreeClick()
        {
            Hide();
        }
	}

	
   
}
