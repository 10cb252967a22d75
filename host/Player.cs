using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FruitGarden.Host
{
    /// <summary>
    /// Unity 播放器的替身：启动游戏，逐行执行玩家的输入命令，把屏幕内容写到 output
    /// </summary>
    public class Player
    {
        private readonly TextWriter output;

        public Player(TextWriter output, string prefs = null)
        {
            this.output = output;
            Engine.Reset();
            PlayerPrefs.FilePath = prefs;
            new GameObject("GameManager").AddComponent<LuaFramework.Main>();
            Engine.Step();
        }

        /// <summary>
        /// wait S | click PATH | tap X Y | drag X1 Y1 X2 Y2 | key NAME | show
        /// </summary>
        public void Execute(string line)
        {
            string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0)
            {
                return;
            }
            try
            {
                Run(a, line);
            }
            catch (Exception x)
            {
                Debug.LogException(x);
                output.WriteLine("error: " + x.Message);
            }
        }

        private void Run(string[] a, string line)
        {
            switch (a[0])
            {
                case "wait" when Numbers(a, 1, out float[] n):
                    Engine.Run(n[0]);
                    break;
                case "click" when a.Length > 1:
                    Click(line.Substring(line.IndexOf("click") + 5).Trim());
                    break;
                case "tap" when Numbers(a, 2, out float[] n):
                    Vector3 p = new Vector3(n[0], n[1], 0);
                    Input.SetMouse(p, true);
                    Engine.Step();
                    Input.SetMouse(p, false);
                    Engine.Step();
                    break;
                case "drag" when Numbers(a, 4, out float[] n):
                    Drag(new Vector3(n[0], n[1], 0), new Vector3(n[2], n[3], 0));
                    break;
                case "key" when a.Length == 2 && Enum.TryParse(a[1], true, out KeyCode key):
                    Input.PressKey(key);
                    Engine.Step();
                    break;
                case "show" when a.Length == 1:
                    Show();
                    break;
                default:
                    output.WriteLine("error: " + line.Trim());
                    break;
            }
        }

        private static bool Numbers(string[] a, int count, out float[] n)
        {
            n = a.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
            return n.Length == count && !n.Any(float.IsNaN);
        }

        private void Click(string path)
        {
            List<GameObject> found = All().Where(t => PathOf(t) == path).Select(t => t.gameObject).ToList();
            GameObject go = found.FirstOrDefault(g => g.activeInHierarchy);
            if (go == null)
            {
                output.WriteLine(found.Count > 0 ? "error: hidden " + path : "error: no object " + path);
                return;
            }
            foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(new PointerEventData(null));
            }
            Engine.Step();
        }

        private void Drag(Vector3 from, Vector3 to)
        {
            ScrollRect scroll = null;
            foreach (Transform t in All())
            {
                ScrollRect s = t.GetComponent<ScrollRect>();
                if (s != null && t.gameObject.activeInHierarchy && Contains((RectTransform)t, from))
                {
                    scroll = s;
                }
            }
            PointerEventData e = new PointerEventData(null);
            Input.SetMouse(from, true);
            Engine.Step();
            scroll?.OnBeginDrag(e);
            Vector3 last = from;
            for (int i = 1; i <= 5; i++)
            {
                Vector3 p = from + (to - from) * (i / 5f);
                Input.SetMouse(p, true);
                e.delta = p - last;
                last = p;
                scroll?.OnDrag(e);
                Engine.Step();
            }
            scroll?.OnEndDrag(e);
            Input.SetMouse(to, false);
            Engine.Step();
        }

        private static bool Contains(RectTransform rt, Vector3 p)
        {
            Rect r = rt.rect;
            Vector3 s = rt.lossyScale;
            return Math.Abs(p.x - rt.position.x - r.center.x * s.x) <= r.width * Math.Abs(s.x) / 2
                && Math.Abs(p.y - rt.position.y - r.center.y * s.y) <= r.height * Math.Abs(s.y) / 2;
        }

        private void Show()
        {
            TTUIRoot ui = TTUIRoot.Instance;
            foreach (Transform root in new[] { ui.normalRoot, ui.popupRoot })
            {
                for (int i = 0; i < root.childCount; i++)
                {
                    Transform page = root.GetChild(i);
                    if (page.gameObject.activeInHierarchy)
                    {
                        output.WriteLine("page " + page.name);
                        ShowPage(page, "  ");
                    }
                }
            }
            ShowPage(ui.wordRoot, "");
            Transform uiRoot = ui.transform.root;
            foreach (Transform t in All().Where(t => t.root != uiRoot && t.gameObject.activeInHierarchy))
            {
                SpriteRenderer renderer = t.GetComponent<SpriteRenderer>();
                if (renderer != null && renderer.sprite != null)
                {
                    Vector3 screen = Camera.main.WorldToScreenPoint(t.position);
                    float scale = t.localScale.x;
                    output.WriteLine("sprite " + renderer.sprite.name + " " + (int)Math.Round(screen.x) + "," + (int)Math.Round(screen.y)
                        + (Math.Abs(scale - 1) < 0.005f ? "" : " x" + scale.ToString("0.##", CultureInfo.InvariantCulture)));
                }
            }
        }

        /// <summary>
        /// 页面里看得见的按钮、文字和图片；按钮里的文字和图片写在按钮那一行
        /// </summary>
        private void ShowPage(Transform page, string indent)
        {
            HashSet<Transform> said = new HashSet<Transform>();
            foreach (Transform t in Walk(page).Where(t => t.gameObject.activeInHierarchy && !said.Contains(t)))
            {
                Button button = t.GetComponent<Button>();
                if (button != null)
                {
                    List<Transform> inside = Walk(t).ToList();
                    said.UnionWith(inside);
                    List<string> texts = inside.Where(c => Visible(c) && c.GetComponent<Text>() != null).Select(TextOf).ToList();
                    List<string> images = inside.Skip(1).Where(Visible).Where(c => c.GetComponent<Image>() != null)
                        .Select(c => c.GetComponent<Image>().sprite.name).ToList();
                    output.WriteLine(indent + "button " + PathOf(t) + (texts.Count > 0 ? ": " : "") + string.Join(" | ", texts)
                        + (images.Count > 0 ? " [" + string.Join(" ", images) + "]" : "") + (button.interactable ? "" : " (disabled)"));
                }
                else if (Visible(t))
                {
                    string path = t == page ? page.name : PathOf(t).Substring(PathOf(page).Length + 1);
                    Image image = t.GetComponent<Image>();
                    output.WriteLine(indent + (image != null ? "image " + path + ": " + image.sprite.name : "text " + path + ": " + TextOf(t)));
                }
            }
        }

        /// <summary>
        /// 玩家看得见的文字或图片：激活、有内容、不透明、没有缩到零
        /// </summary>
        private static bool Visible(Transform t)
        {
            Text text = t.GetComponent<Text>();
            Image image = t.GetComponent<Image>();
            Graphic graphic = text != null ? text : image;
            return graphic != null && t.gameObject.activeInHierarchy && graphic.color.a > 0 && t.lossyScale.x != 0 && t.lossyScale.y != 0
                && (text != null ? !string.IsNullOrEmpty(text.text) : image.sprite != null && image.fillAmount > 0);
        }

        private static string TextOf(Transform t)
        {
            return t.GetComponent<Text>().text.Replace("\n", " ");
        }

        private static IEnumerable<Transform> All()
        {
            return Engine.Roots.ToList().SelectMany(g => Walk(g.transform));
        }

        private static IEnumerable<Transform> Walk(Transform t)
        {
            yield return t;
            for (int i = 0; i < t.childCount; i++)
            {
                foreach (Transform c in Walk(t.GetChild(i)))
                {
                    yield return c;
                }
            }
        }

        private static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }
    }
}
