/*
 * Sets up the game when added to the GameManager object. Awake registers the managers with
 * AppFacade, builds an orthographic main camera and a guide mask sprite, adds the guide and prop
 * components, and sets the global UI callbacks. It then runs InitScript.Init, subscribes to
 * StartGame and ShowHomePage, and shows HomePage. Update turns Escape into ON_BACK_PRESS.
 * StartGame loads a level file, shows GiftPage and sends READY_START_GAME.
 */
using UnityEngine;
using Newtonsoft.Json;
using FruitGarden;
using PribeZa.UI;

namespace LuaFramework
{
    /// <summary>
    /// 游戏入口，挂在场景的GameManager对象上
    /// </summary>
    public class Main : MonoBehaviour, IView
    {
        void Awake()
        {
            AppFacade.Instance.AddManager<SDKManager>("SDKManager");
            // Kept so that the button-click callback below can play its sound through it.
            SoundManager soundMgr = AppFacade.Instance.AddManager<SoundManager>("SoundManager");
            AppFacade.Instance.AddManager<CoroutineManager>("CoroutineManager");
            AppFacade.Instance.AddManager<ObjectPoolManager>("ObjectPoolManager");
            AppFacade.Instance.AddManager<TimerManager>("TimeManager");
            AppFacade.Instance.AddManager<EffectManager>("EffectManager");

            GameObject camObj = new GameObject("Main Camera");
            // The MainCamera tag is what lets Camera.main return this camera.
            camObj.tag = "MainCamera";
            camObj.AddComponent<Camera>().orthographic = true;
            camObj.AddComponent<CameraShake>();

            //指引时盖住棋盘的灰色遮罩
            GameObject guideMask = new GameObject("GuideMask");
            SpriteRenderer maskRender = guideMask.AddComponent<SpriteRenderer>();
            maskRender.sprite = Resources.Load<Sprite>("Textures/guide_mask");
            maskRender.sortingOrder = 50;
            guideMask.transform.localScale = new Vector3(7.2f, 12.8f, 1);

            gameObject.AddComponent<LevelGuideManager>();
            gameObject.AddComponent<PropManager>();

            GlobalDelegate.OnButtonClick = () => soundMgr.Play("Sounds/sound_click", Vector3.zero, 1f);
            // No-op handlers, so invoking them does nothing instead of failing on null.
            GlobalDelegate.OnPageShow = page => { };
            GlobalDelegate.OnPageHide = page => { };

            InitScript.Init();

            // Only these two message names reach OnMessage.
            Controller.Instance.RegisterViewCommand(this, new string[] { "StartGame", "ShowHomePage" });
            TTUIPage.ShowPage<HomePage>();
        }

        void Update()
        {
            //安卓返回键
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                AppFacade.Instance.SendMessageCommand("ON_BACK_PRESS");
            }
        }

        public void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "StartGame":
                    // Body must be a boxed int; any other type makes the cast throw.
                    StartGame((int)message.Body);
                    break;
                case "ShowHomePage":
                    TTUIPage.ShowPage<HomePage>();
                    break;
            }
        }

        /// <summary>
        /// 读取关卡文件，显示礼包界面
        /// </summary>
        void StartGame(int level)
        {
            // Level 12 loads the Resources text asset "Levels/12".
            TextAsset levelText = Resources.Load<TextAsset>("Levels/" + level);
            if (levelText == null)
            {
                //没有这一关：回到主页
                TTUIPage.ShowPage<HomePage>();
                return;
            }
            LevelData data = JsonConvert.DeserializeObject<LevelData>(levelText.text);
            // The level number comes from the argument and overwrites any level value in the file.
            data.level = level;

            // GiftPage is shown before READY_START_GAME is sent.
            TTUIPage.ShowPage<GiftPage>();
            AppFacade.Instance.SendMessageCommand("READY_START_GAME", new LevelInfo(level, data));
        }
    }
}
