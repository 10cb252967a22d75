/*
 * Chapter selector. Refresh unlocks one lock icon per chapter reached, at 48 levels per chapter,
 * counted from the player's current level. Debug mode leaves locked icons unchanged. Each of the
 * four buttons opens GameLevelPage with its chapter index when that chapter is reached or debug
 * mode is on. Back, or a back-press message while the page is active, returns home.
 */
using UnityEngine;
using UnityEngine.UI;
using LuaFramework;
using FruitGarden;

namespace PribeZa.UI
{
	public class LevelPage : TTUIPage
	{
		GameObject home_page;

		UnityEngine.UI.Button[] button_levels;

		GameObject[] lockObjs;

		UnityEngine.UI.Button back;

		string[] m_MessageList = new string[]{
			"ON_BACK_PRESS"
		};

		SliderControl sliderCtrl;

		int level = 1;

		public LevelPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
		{

		}

		public override void Awake(GameObject go)
		{
			Controller.Instance.RegisterViewCommand(this, m_MessageList);

            sliderCtrl = transform.Find("Scroll View").GetComponent<SliderControl>();

            var content = transform.Find("Scroll View/Viewport/Content");

			// One button and one lock per child of the scroll content. The four fixed listeners
			// below need at least four children, or Awake throws.
			button_levels = new UnityEngine.UI.Button[content.childCount];

			lockObjs = new GameObject[content.childCount];

			for(int i=0;i<content.childCount;i++)
			{
				button_levels[i] = content.GetChild(i).Find("Level").GetComponent<UnityEngine.UI.Button>();
				lockObjs[i] = content.GetChild(i).Find("Level/lock").gameObject;
			}

			button_levels[0].onClick.AddListener(Click1);

			button_levels[1].onClick.AddListener(Click2);

			button_levels[2].onClick.AddListener(Click3);

			button_levels[3].onClick.AddListener(Click4);

			back = transform.Find("Button-back").GetComponent<UnityEngine.UI.Button>();
            back.onClick.AddListener(OnBackClick);
		}

		public override void Refresh()
		{
			base.Refresh();

			int level = InitScript.GetCurrentLevel();

			// Chapter index is (level - 1) / 48 with integer division: levels 1 to 48 give 0, 49
			// gives 1, and 97 gives 2.
			int currentBigLevel = (level-1)/48;

			for(int i=0;i<lockObjs.Length;i++)
			{
				if(i <= currentBigLevel)
				{
					lockObjs[i].SetActive(false);
				}
				else
				{
					// In debug mode, chapters past the current one are not locked here, but lock
					// icons already showing are left on.
					if(AppConst.LevelDebugMode == false)
						lockObjs[i].SetActive(true);
				}
			}
		}

		public override void OnMessage(IMessage message)
		{
			switch(message.Name)
			{
                case "ON_BACK_PRESS":

                    // Only reacts when this page's object is active, so a back press while another
                    // page is up does not send the player home.
                    if(this.gameObject.activeSelf)
                    {
                        OnBackClick();
                    }

                    break;
			}
		}

		public override void Active()
		{
			base.Active();

			LevelManager.Instance.GameState = GameState.LEVEL_PAGE;
            
		}

		void Click1()
		{
			GlobalDelegate.OnButtonClick();
            
            int level = InitScript.GetCurrentLevel();

            int currentBigLevel = (level-1)/48;

            // Chapter 0 passes whenever level is at least 1, because (level - 1) / 48 is then at
            // least 0.
            if(currentBigLevel >= 0 || LuaFramework.AppConst.LevelDebugMode)
            {
                ShowPage<GameLevelPage>();

                // GameLevelPage is shown first, then told which chapter to list.
                AppFacade.Instance.SendMessageCommand("BigLevelSelect", 0);

                Hide();
            }
		}

		void Click2()
		{
            GlobalDelegate.OnButtonClick();
            
            int level = InitScript.GetCurrentLevel();
            
            int currentBigLevel = (level-1) / 48;
            
            // Needs level 49 or more, so that (49 - 1) / 48 = 1, unless debug mode is on.
            if(currentBigLevel >= 1 || LuaFramework.AppConst.LevelDebugMode)
            {
                ShowPage<GameLevelPage>();
            
                AppFacade.Instance.SendMessageCommand("BigLevelSelect", 1);
            
                Hide();
            }
		}

		void Click3()
		{
            GlobalDelegate.OnButtonClick();
            
            int level = InitScript.GetCurrentLevel();

            int currentBigLevel = (level-1) / 48;

            // Needs level 97 or more, since (97 - 1) / 48 = 2.
            if(currentBigLevel >= 2 || LuaFramework.AppConst.LevelDebugMode)
            {
                ShowPage<GameLevelPage>();

                AppFacade.Instance.SendMessageCommand("BigLevelSelect", 2);

                Hide();
            }
		}

		void Click4()
		{
            GlobalDelegate.OnButtonClick();
            
            int level = InitScript.GetCurrentLevel();

            int currentBigLevel = (level-1) / 48;

            // Needs level 145 or more, since (145 - 1) / 48 = 3.
            if(currentBigLevel >= 3 || LuaFramework.AppConst.LevelDebugMode)
            {
                ShowPage<GameLevelPage>();

                AppFacade.Instance.SendMessageCommand("BigLevelSelect", 3);

                Hide();
            } 
		}

		void OnBackClick()
		{
            GlobalDelegate.OnButtonClick();
            
            // The home page is asked to show before this page hides.
            AppFacade.Instance.SendMessageCommand("ShowHomePage", true);

            Hide();
		}
	}
}
