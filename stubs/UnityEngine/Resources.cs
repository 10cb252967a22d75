// Stand-in for UnityEngine (the Unity engine): Resources (prefab/view files, text assets, blank sprites), TextAsset, the prefab text loader
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// 从输出目录的 Resources 读取：GameObject 读 .prefab，其他读 .json 成 TextAsset，Sprite 只有名字
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // No load starts, so the request never carries an asset, unlike Unity, where the
            // request holds the loaded asset once it is done.
            return new ResourceRequest();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string directory = Path.Combine(Root, path);
            if (!Directory.Exists(directory))
            {
                return new T[0];
            }
            // Only .prefab files are gathered, whatever T is, whereas Unity's LoadAll returns
            // every asset of type T under the folder.
            return Directory.GetFiles(directory, "*.prefab", SearchOption.AllDirectories)
                .OrderBy(file => file, StringComparer.Ordinal)
                .Select(file => Load<T>(Path.ChangeExtension(Path.GetRelativePath(Root, file), null)))
                .ToArray();
        }

        private static Object Load(string path, Type type)
        {
            string key = type.Name + path;
            string assetName = Path.GetFileName(path);
            if (type == typeof(Sprite))
            {
                // A sprite is made for any path, even one with no file, unlike Unity, which
                // returns null when no such asset exists.
                return Cached(key, () => new Sprite { name = assetName });
            }
            // Types other than GameObject and Sprite are only looked up as .json files, whereas
            // Unity also loads text assets from files such as .txt and .bytes.
            string file = Path.Combine(Root, path) + (type == typeof(GameObject) ? ".prefab" : ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                return Cached(key, () => Prefab.Load(assetName, File.ReadAllLines(file)));
            }
            return Cached(key, () => new TextAsset(File.ReadAllText(file)) { name = assetName });
        }

        private static Object Cached(string key, Func<Object> create)
        {
            Object asset;
            if (!cache.TryGetValue(key, out asset))
            {
                asset = create();
                cache[key] = asset;
            }
            return asset;
        }
    }

    public class TextAsset : Object
    {
        internal TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    /// <summary>
    /// 预制体文本：一行一个物体，缩进两格是下一层；" | " 分开名字、@被复制的预制体、inactive、pos=、size=、pivot= 和组件(字段=值;...)
    /// </summary>
    internal static class Prefab
    {
        private const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static Dictionary<string, Type> componentTypes;

        internal static GameObject Load(string name, string[] lines)
        {
            List<GameObject> ancestors = new List<GameObject>();
            List<Action> fieldSetters = new List<Action>();
            foreach (string line in lines)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                string[] parts = line.Trim().Split(" | ");
                string instanceOf = parts.FirstOrDefault(part => part.StartsWith("@"));
                GameObject go;
                if (instanceOf == null)
                {
                    go = new GameObject(parts[0], false, true);
                }
                else
                {
                    go = Object.Clone(Resources.Load<GameObject>(instanceOf.Substring(1)), null, false);
                }
                go.name = ancestors.Count == 0 ? name : parts[0];
                if (depth > 0)
                {
                    go.transform.Attach(ancestors[depth - 1].transform);
                }
                ancestors.RemoveRange(depth, ancestors.Count - depth);
                ancestors.Add(go);
                foreach (string part in parts.Skip(1))
                {
                    Apply(go, part, ancestors[0], fieldSetters);
                }
            }
            //字段最后再设，@路径 引用的物体这时都已读出
            foreach (Action setField in fieldSetters)
            {
                setField();
            }
            return ancestors[0];
        }

        private static void Apply(GameObject go, string part, GameObject root, List<Action> fieldSetters)
        {
            RectTransform rectTransform = (RectTransform)go.transform;
            int equalsAt = part.IndexOf('=');
            int bracketAt = part.IndexOf('(');
            string value = part.Substring(equalsAt + 1);
            switch (bracketAt < 0 && equalsAt > 0 ? part.Substring(0, equalsAt) : part)
            {
                case "inactive":
                    go.active = false;
                    return;
                case "pos":
                    rectTransform.localPosition = (Vector3)Parse(value, typeof(Vector3), root);
                    return;
                case "size":
                    rectTransform.sizeDelta = (Vector2)Parse(value, typeof(Vector2), root);
                    return;
                case "pivot":
                    rectTransform.pivot = (Vector2)Parse(value, typeof(Vector2), root);
                    return;
            }
            if (part.StartsWith("@"))
            {
                return;
            }
            Component component = go.AddComponent(FindType(bracketAt < 0 ? part : part.Substring(0, bracketAt)));
            if (bracketAt < 0)
            {
                return;
            }
            foreach (string assignment in part.Substring(bracketAt + 1, part.Length - bracketAt - 2).Split(';'))
            {
                int assignAt = assignment.IndexOf('=');
                string fieldName = assignment.Substring(0, assignAt).Trim();
                string fieldValue = assignment.Substring(assignAt + 1);
                fieldSetters.Add(() => SetField(component, fieldName, fieldValue, root));
            }
        }

        private static Type FindType(string name)
        {
            if (componentTypes == null)
            {
                componentTypes = typeof(Prefab).Assembly.GetTypes()
                    .Where(type => typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                    .ToDictionary(type => type.Name);
            }
            return componentTypes[name];
        }

        private static void SetField(Component component, string fieldName, string value, GameObject root)
        {
            for (Type type = component.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(fieldName, DeclaredFields);
                if (field != null)
                {
                    field.SetValue(component, Parse(value, field.FieldType, root));
                    return;
                }
            }
        }

        /// <summary>
        /// 字段值：字符串、[数组]、数字或 true/false、Sprite 名、@路径（root 下物体上的组件）、x,y 或 x,y,z
        /// </summary>
        private static object Parse(string text, Type type, GameObject root)
        {
            text = text.Trim();
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsArray)
            {
                string[] items = text.Substring(1, text.Length - 2).Split(',');
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Parse(items[i], type.GetElementType(), root), i);
                }
                return array;
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Sprite))
            {
                return Resources.Load<Sprite>(text);
            }
            if (text.StartsWith("@"))
            {
                return root.transform.Find(text.Substring(1)).gameObject.GetComponent(type);
            }
            float[] numbers = text.Split(',').Select(number => float.Parse(number, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Vector2))
            {
                return new Vector2(numbers[0], numbers[1]);
            }
            return new Vector3(numbers[0], numbers[1], numbers.Length > 2 ? numbers[2] : 0);
        }
    }
}
