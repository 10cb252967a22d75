/*
 * Rating popup. It opens over other pages, and its only button closes it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace PribeZa.UI
{
	public class GradePage : TTUIPage
	{
		UnityEngine.UI.Button button_free;

		string[] m_MessageList = new string[0]
                              {
		                          
		                      };

		public GradePage()
		:base(UIType.Normal, UIMode.DoNothing, UICollider.None){}

		public override void Awake(GameObject go)
		{
			Controller.Instance.RegisterViewCommand(this,m_MessageList);

			// Button-Free just hides the page. Nothing else is recorded here.
			button_free = transform.Find("Frame/Button-Free").GetComponent<UnityEngine.UI.Button>();
			button_free.onClick.AddListener(OnFreeClick);
		}

		public override void OnMessage(IMessage message)
		{
			
			switch(message.Name)
			{
				 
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
