/*
 * Drives the game from text commands. The constructor calls Engine.Reset, sets the PlayerPrefs
 * file, adds LuaFramework.Main to a new GameManager object and takes one Engine.Step. Execute
 * splits a line into words, and Run sends it to one command. Each command feeds input through
 * Input.SetMouse or Input.PressKey, or calls component handlers directly, then advances with
 * Engine.Step or Engine.Run. Show writes a text snapshot of the visible pages and world sprites to
 * output. Object lookups walk every transform under Engine.Roots and compare slash-joined name
 * paths.
 */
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
        /// <summary>
        /// Every command result, snapshot line and error message is written here, one line each.
        /// </summary>
        private readonly TextWriter output;

        public Player(TextWriter output, string prefs = null)
        {
            this.output = output;
            Engine.Reset();
            // The prefs path is set before Main is added and before the first Step, so Main starts
            // with this file already in place.
            PlayerPrefs.FilePath = prefs;
            new GameObject("GameManager").AddComponent<LuaFramework.Main>();
            Engine.Step();
        }

        /// <summary>
        /// wait S | click PATH | tap X Y | drag X1 Y1 X2 Y2 | key NAME | show
        /// </summary>
        public void Execute(string line)
        {
            // Only spaces separate words, so tabs stay inside a word. An empty or all-space line
            // gives no words and is ignored without output.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            // Any exception from a command is logged and reported as one "error:" line, so a
            // failing command does not end the session.
            try
            {
                Run(words, line);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                output.WriteLine("error: " + exception.Message);
            }
        }

        private void Run(string[] words, string line)
        {
            // Each case guard checks the argument count and format. A line whose guard fails falls
            // to default and is echoed as an error, e.g. "wait x" or "show now".
            switch (words[0])
            {
                case "wait" when Numbers(words, 1, out float[] numbers):
                    Engine.Run(numbers[0]);
                    break;
                case "click" when words.Length > 1:
                    // The path is everything after the first "click" in the raw line, so it may
                    // contain spaces: "click  A/B c" gives "A/B c".
                    Click(line.Substring(line.IndexOf("click") + 5).Trim());
                    break;
                case "tap" when Numbers(words, 2, out float[] numbers):
                    Vector3 point = new Vector3(numbers[0], numbers[1], 0);
                    // Press and release are each followed by one Step, so the game sees a frame
                    // with the button down and then a frame with it up.
                    Input.SetMouse(point, true);
                    Engine.Step();
                    Input.SetMouse(point, false);
                    Engine.Step();
                    break;
                case "drag" when Numbers(words, 4, out float[] numbers):
                    Drag(new Vector3(numbers[0], numbers[1], 0), new Vector3(numbers[2], numbers[3], 0));
                    break;
                // KeyCode names are matched case-insensitively, e.g. "key escape" gives
                // KeyCode.Escape. There is no release step.
                case "key" when words.Length == 2 && Enum.TryParse(words[1], true, out KeyCode key):
                    Input.PressKey(key);
                    Engine.Step();
                    break;
                case "show" when words.Length == 1:
                    Show();
                    break;
                default:
                    output.WriteLine("error: " + line.Trim());
                    break;
            }
        }

        private static bool Numbers(string[] words, int count, out float[] numbers)
        {
            // Unparsable words become NaN so that a single bad word fails the check: "tap 10 abc"
            // gives [10, NaN] and returns false. The count must also match exactly.
            numbers = words.Skip(1).Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : float.NaN).ToArray();
            return numbers.Length == count && !numbers.Any(float.IsNaN);
        }

        private void Click(string path)
        {
            // Paths are full paths from the scene root. Several objects can share a path; the
            // first active one is clicked. If matches exist but none is active, "hidden" is
            // reported instead of "no object".
            List<GameObject> found = All().Where(t => PathOf(t) == path).Select(t => t.gameObject).ToList();
            GameObject go = found.FirstOrDefault(candidate => candidate.activeInHierarchy);
            if (go == null)
            {
                output.WriteLine(found.Count > 0 ? "error: hidden " + path : "error: no object " + path);
                return;
            }
            // Handlers are called directly with a fresh event, with no raycast. An object covered
            // by other UI is still clicked, and handlers on its parents are not called.
            foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(new PointerEventData());
            }
            Engine.Step();
        }

        private void Drag(Vector3 from, Vector3 to)
        {
            // The last match in depth-first walk order wins. If no active ScrollRect contains the
            // start point, only the mouse input is simulated.
            ScrollRect scroll = null;
            foreach (Transform t in All())
            {
                ScrollRect candidate = t.GetComponent<ScrollRect>();
                if (candidate != null && t.gameObject.activeInHierarchy && Contains((RectTransform)t, from))
                {
                    scroll = candidate;
                }
            }
            PointerEventData eventData = new PointerEventData();
            Input.SetMouse(from, true);
            Engine.Step();
            scroll?.OnBeginDrag(eventData);
            Vector3 last = from;
            // Five equal moves, one Step each. delta is the offset from the previous point: from
            // (0,0) to (0,100) gives five deltas of (0,20).
            for (int i = 1; i <= 5; i++)
            {
                Vector3 point = from + (to - from) * (i / 5f);
                Input.SetMouse(point, true);
                eventData.delta = point - last;
                last = point;
                scroll?.OnDrag(eventData);
                Engine.Step();
            }
            scroll?.OnEndDrag(eventData);
            Input.SetMouse(to, false);
            Engine.Step();
        }

        /// <summary>
        /// Rotation is ignored. Example: position (100,200), a 50x40 rect centred at 0, scale 1
        /// accepts x in 75..125 and y in 180..220.
        /// </summary>
        private static bool Contains(RectTransform rectTransform, Vector3 point)
        {
            Rect rect = rectTransform.rect;
            Vector3 scale = rectTransform.lossyScale;
            return Math.Abs(point.x - rectTransform.position.x - rect.center.x * scale.x) <= rect.width * Math.Abs(scale.x) / 2
                && Math.Abs(point.y - rectTransform.position.y - rect.center.y * scale.y) <= rect.height * Math.Abs(scale.y) / 2;
        }

        /// <summary>
        /// Active pages under normalRoot are listed first, then those under popupRoot, in child
        /// order. Then the wordRoot contents are listed without indent, then sprites outside the UI
        /// root's hierarchy.
        /// </summary>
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
                    // Screen coordinates are rounded. Scale is printed only when it is 0.005 or
                    // more away from 1: 0.5 gives " x0.5", 1.234 gives " x1.23".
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
            // The Where filter is evaluated lazily, so a button's subtree added to said during the
            // loop is skipped later and not printed again as separate lines.
            HashSet<Transform> said = new HashSet<Transform>();
            foreach (Transform t in Walk(page).Where(t => t.gameObject.activeInHierarchy && !said.Contains(t)))
            {
                Button button = t.GetComponent<Button>();
                if (button != null)
                {
                    List<Transform> inside = Walk(t).ToList();
                    said.UnionWith(inside);
                    // Walk includes the button itself, so its own Text counts. Images skip the
                    // first element so the button's own background is left out.
                    List<string> texts = inside.Where(child => Visible(child) && child.GetComponent<Text>() != null).Select(TextOf).ToList();
                    List<string> images = inside.Skip(1).Where(Visible).Where(child => child.GetComponent<Image>() != null)
                        .Select(child => child.GetComponent<Image>().sprite.name).ToList();
                    // Example: "button A/Page/Ok: Play | More [icon_a icon_b] (disabled)". Buttons
                    // show full paths; other entries show paths relative to the page.
                    output.WriteLine(indent + "button " + PathOf(t) + (texts.Count > 0 ? ": " : "") + string.Join(" | ", texts)
                        + (images.Count > 0 ? " [" + string.Join(" ", images) + "]" : "") + (button.interactable ? "" : " (disabled)"));
                }
                else if (Visible(t))
                {
                    // Page "U/Home" with child "U/Home/Title/Label" gives "Title/Label". The page
                    // itself is shown by its own name.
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
            // When both a Text and an Image are present, the Text decides visibility. An image
            // with fillAmount 0 or no sprite counts as hidden.
            Graphic graphic = text != null ? text : image;
            return graphic != null && t.gameObject.activeInHierarchy && graphic.color.a > 0 && t.lossyScale.x != 0 && t.lossyScale.y != 0
                && (text != null ? !string.IsNullOrEmpty(text.text) : image.sprite != null && image.fillAmount > 0);
        }

        private static string TextOf(Transform t)
        {
            // Newlines become spaces so each entry stays on one output line.
            return t.GetComponent<Text>().text.Replace("\n", " ");
        }

        private static IEnumerable<Transform> All()
        {
            return Engine.Roots.ToList().SelectMany(root => Walk(root.transform));
        }

        /// <summary>
        /// Depth-first, parent before children. The walk is lazy, so children are read as the
        /// enumeration reaches them.
        /// </summary>
        private static IEnumerable<Transform> Walk(Transform t)
        {
            yield return t;
            for (int i = 0; i < t.childCount; i++)
            {
                foreach (Transform child in Walk(t.GetChild(i)))
                {
                    yield return child;
                }
            }
        }

        private static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }
    }
}
