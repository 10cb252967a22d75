// Stand-in for TTUI page framework: TTUIPage (page stack, view from Resources "UI/<class name>"), UIType, UIMode, UICollider.
using System.Collections.Generic;
using UnityEngine;

namespace PribeZa.UI
{
    public enum UIType
    {
        Normal,
        PopUp
    }

    public enum UIMode
    {
        DoNothing,
        HideOther
    }

    public enum UICollider
    {
        None
    }

    public abstract class TTUIPage : IView
    {
        public const float TWEEN_SPEED = 0.5f;

        public UIType type;
        public UIMode mode;
        public GameObject gameObject;
        public Transform transform;
        private bool m_IsActived;

        private static readonly Dictionary<System.Type, TTUIPage> m_AllPages = new Dictionary<System.Type, TTUIPage>();
        //隐藏其他页面的普通页面，按打开顺序排列
        private static readonly List<TTUIPage> m_CurrentPageNodes = new List<TTUIPage>();

        static TTUIPage()
        {
            // TTUI has no Engine.Resetting hook; here it forgets every created page and the
            // open-page stack.
            Engine.Resetting += () =>
            {
                m_AllPages.Clear();
                m_CurrentPageNodes.Clear();
            };
        }

        /// <summary>
        /// The collider argument is ignored and no background collider is built, whereas TTUI keeps
        /// it in the page's collider field.
        /// </summary>
        public TTUIPage(UIType type, UIMode mode, UICollider collider)
        {
            this.type = type;
            this.mode = mode;
        }

        public virtual void Awake(GameObject go)
        {
        }

        public virtual void Refresh()
        {
        }

        public virtual void OnMessage(IMessage message)
        {
        }

        public virtual void Active()
        {
            gameObject.SetActive(true);
            m_IsActived = true;
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
            m_IsActived = false;
        }

        private bool IsActive()
        {
            return gameObject != null && gameObject.activeSelf || m_IsActived;
        }

        private void Show()
        {
            if (gameObject == null)
            {
                TTUIRoot root = TTUIRoot.Instance;
                Transform parent = type == UIType.PopUp ? root.popupRoot : root.normalRoot;
                gameObject = Object.Instantiate(Resources.Load<GameObject>("UI/" + GetType().Name), parent);
                gameObject.name = GetType().Name;
                transform = gameObject.transform;
                Awake(gameObject);
            }
            gameObject.SetActive(true);
            Active();
            Refresh();
            PopNode(this);
        }

        /// <summary>
        /// 隐藏其他页面的普通页面放到栈顶，并隐藏栈里其他的页面
        /// </summary>
        private static void PopNode(TTUIPage page)
        {
            if (page.type != UIType.Normal || page.mode != UIMode.HideOther)
            {
                return;
            }
            m_CurrentPageNodes.Remove(page);
            m_CurrentPageNodes.Add(page);
            for (int i = m_CurrentPageNodes.Count - 2; i >= 0; i--)
            {
                if (m_CurrentPageNodes[i].IsActive())
                {
                    m_CurrentPageNodes[i].Hide();
                }
            }
        }

        public static void ShowPage<T>() where T : TTUIPage, new()
        {
            TTUIPage page;
            if (!m_AllPages.TryGetValue(typeof(T), out page))
            {
                page = new T();
                m_AllPages.Add(typeof(T), page);
            }
            page.Show();
        }

        /// <summary>
        /// 关闭页面：关的是栈顶页面时，回到栈里的上一个页面
        /// </summary>
        public static void ClosePage<T>() where T : TTUIPage
        {
            TTUIPage target;
            if (!m_AllPages.TryGetValue(typeof(T), out target))
            {
                return;
            }
            int index = m_CurrentPageNodes.IndexOf(target);
            if (index >= 0)
            {
                m_CurrentPageNodes.RemoveAt(index);
            }
            if (!target.IsActive())
            {
                return;
            }
            if (index > 0 && index == m_CurrentPageNodes.Count)
            {
                m_CurrentPageNodes[index - 1].Show();
            }
            target.Hide();
        }
    }
}
