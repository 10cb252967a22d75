// Stand-in for TTUI page framework: TTUIRoot ("UIRoot" > "Canvas" 720x1280 at (360,640) > NormalRoot, PopupRoot, WordRoot; UICamera: orthographic, 1 unit = 1 screen px).
using UnityEngine;

namespace PribeZa.UI
{
    public class TTUIRoot : MonoBehaviour
    {
        private static TTUIRoot m_Instance;

        public GameObject Canvas;
        public Transform normalRoot;
        public Transform popupRoot;
        public Transform wordRoot;
        public Camera uiCamera;

        static TTUIRoot()
        {
            Engine.Resetting += () => m_Instance = null;
        }

        public static TTUIRoot Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    InitRoot();
                }
                return m_Instance;
            }
        }

        private static void InitRoot()
        {
            GameObject go = new GameObject("UIRoot");
            m_Instance = go.AddComponent<TTUIRoot>();
            // TTUI puts a camera-space Canvas, a CanvasScaler and a GraphicRaycaster on its root;
            // this stub adds none of them, so "Canvas" here is a bare 720x1280 RectTransform.
            RectTransform canvas = CreateRect("Canvas", go.transform);
            canvas.localPosition = new Vector3(360, 640, 0);
            m_Instance.Canvas = canvas.gameObject;
            m_Instance.normalRoot = CreateRect("NormalRoot", canvas);
            m_Instance.popupRoot = CreateRect("PopupRoot", canvas);
            m_Instance.wordRoot = CreateRect("WordRoot", canvas);
            Camera uiCamera = new GameObject("UICamera").AddComponent<Camera>();
            uiCamera.transform.SetParent(go.transform, false);
            uiCamera.transform.localPosition = new Vector3(360, 640, -100);
            uiCamera.orthographicSize = 640;
            m_Instance.uiCamera = uiCamera;
        }

        private static RectTransform CreateRect(string name, Transform parent)
        {
            RectTransform rectTransform = (RectTransform)new GameObject(name, true, true).transform;
            rectTransform.Attach(parent);
            rectTransform.sizeDelta = new Vector2(720, 1280);
            return rectTransform;
        }
    }
}
