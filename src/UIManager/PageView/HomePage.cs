/*
 * Home page: the Button-play child runs OnPlayClick, which plays the click sound through
 * GlobalDelegate, opens LevelPage and hides this page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PribeZa.UI
{
	/// <summary>
	/// 主页：开始按钮进入关卡组选择
	/// </summary>
	public class HomePage : TTUIPage
	{
		public HomePage() : base(UIType.Normal, UIMode.HideOther, UICollider.None)
		{
		}

		public override void Awake(GameObject go)
		{
			transform.Find("Button-play").GetComponent<Button>().onClick.AddListener(OnPlayClick);
		}

		void OnPlayClick()
		{
			GlobalDelegate.OnButtonClick();
			ShowPage<LevelPage>();
			Hide();
		}
	}
}
