// Stand-in for TTUI page framework: TTUIPage (page stack, view from Resources "UI/<class name>"), UIType, UIMode, UICollider.
using System.Collections.Generic;
using UnityEngine;

namespace PribeZa.UI
{
    public enum UIType { Normal, Fixed, PopUp }

    public enum UIMode { DoNothing, HideOther, NeedBack }

    public enum UICollider { None }

    public abstract class TTUIPage : IView
    {
        public const float TWEEN_SPEED = 0.5f;

        public UIType type;
        public UIMode mode;
        public GameObject gameObject;
        public Transform transform;
        bool isActived;

        static readonly Dictionary<System.Type, TTUIPage> m_allPages = new Dictionary<System.Type, TTUIPage>();
        static readonly List<TTUIPage> m_currentPageNodes = new List<TTUIPage>();

        static TTUIPage()
        {
            Engine.Resetting += () => { m_allPages.Clear(); m_currentPageNodes.Clear(); };
        }

        public TTUIPage(UIType type, UIMode mod, UICollider col)
        {
            this.type = type;
            mode = mod;
        }

        public virtual void Awake(GameObject go) { }

        public virtual void Refresh() { }

        public virtual void OnMessage(IMessage message) { }

        public virtual void Active()
        {
            gameObject.SetActive(true);
            isActived = true;
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
            isActived = false;
        }

        public bool isActive()
        {
            return gameObject != null && gameObject.activeSelf || isActived;
        }

        void Show()
        {
            if (gameObject == null)
            {
                TTUIRoot root = TTUIRoot.Instance;
                Transform parent = type == UIType.Fixed ? root.fixedRoot : type == UIType.PopUp ? root.popupRoot : root.normalRoot;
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

        bool CheckIfNeedBack()
        {
            return type == UIType.Normal && (mode == UIMode.HideOther || mode == UIMode.NeedBack);
        }

        static void PopNode(TTUIPage page)
        {
            if (!page.CheckIfNeedBack()) return;
            m_currentPageNodes.Remove(page);
            m_currentPageNodes.Add(page);
            if (page.mode != UIMode.HideOther) return;
            for (int i = m_currentPageNodes.Count - 2; i >= 0; i--)
                if (m_currentPageNodes[i].isActive()) m_currentPageNodes[i].Hide();
        }

        public static void ShowPage<T>() where T : TTUIPage, new()
        {
            if (!m_allPages.TryGetValue(typeof(T), out TTUIPage page)) m_allPages.Add(typeof(T), page = new T());
            page.Show();
        }

        /// <summary>关闭页面：关的是栈顶页面时，回到栈里的上一个页面</summary>
        public static void ClosePage<T>() where T : TTUIPage
        {
            if (!m_allPages.TryGetValue(typeof(T), out TTUIPage target)) return;
            int i = m_currentPageNodes.IndexOf(target);
            if (i >= 0) m_currentPageNodes.RemoveAt(i);
            if (!target.isActive()) return;
            if (i > 0 && i == m_currentPageNodes.Count) m_currentPageNodes[i - 1].Show();
            target.Hide();
        }
    }
}
