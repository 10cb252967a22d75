// Stand-in for UnityEngine (the Unity engine): Resources (prefab/view files, text assets, blank sprites), TextAsset, the prefab text loader
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path) };

        static Object Load(string path, Type type)
        {
            string f = Path.Combine(Root, path) + (type == typeof(GameObject) ? ".prefab" : ".json");
            if (type == typeof(Sprite)) return Get(type.Name + path, () => new Sprite { name = Path.GetFileName(path) });
            if (!File.Exists(f)) return null;
            if (type == typeof(GameObject)) return Get(type.Name + path, () => Prefab.Load(Path.GetFileName(path), File.ReadAllLines(f)));
            return Get(type.Name + path, () => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) });
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            return !Directory.Exists(dir) ? new T[0] : Directory.GetFiles(dir, "*.prefab", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal)
                .Select(x => Load<T>(Path.ChangeExtension(Path.GetRelativePath(Root, x), null))).ToArray();
        }

        static Object Get(string key, Func<Object> make)
        {
            if (!cache.TryGetValue(key, out var o)) cache[key] = o = make();
            return o;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    static class Prefab
    {
        static Dictionary<string, Type> types;
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject Load(string name, string[] lines)
        {
            var stack = new List<GameObject>();
            var sets = new List<Action>();
            foreach (var line in lines)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                var parts = line.Trim().Split(" | ");
                var inst = parts.FirstOrDefault(x => x.StartsWith("@"));
                var g = inst == null ? new GameObject(parts[0], false, true) : (GameObject)Object.Clone(Resources.Load<GameObject>(inst.Substring(1)), null, false);
                g.name = stack.Count == 0 ? name : parts[0];
                if (depth > 0) g.transform.Attach(stack[depth - 1].transform);
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(g);
                foreach (var part in parts.Skip(1)) Apply(g, part, stack[0], sets);
            }
            foreach (var s in sets) s();
            return stack[0];
        }

        static void Apply(GameObject g, string part, GameObject root, List<Action> sets)
        {
            var rt = (RectTransform)g.transform;
            int eq = part.IndexOf('='), br = part.IndexOf('(');
            string val = part.Substring(eq + 1);
            switch (br < 0 && eq > 0 ? part.Substring(0, eq) : part)
            {
                case "inactive": g.active = false; return;
                case "pos": rt.lp = (Vector3)Parse(val, typeof(Vector3), root); return;
                case "size": rt.sizeDelta = (Vector2)Parse(val, typeof(Vector2), root); return;
                case "pivot": rt.pivot = (Vector2)Parse(val, typeof(Vector2), root); return;
            }
            if (part.StartsWith("@")) return;
            var c = g.AddComponent(FindType(br < 0 ? part : part.Substring(0, br)));
            if (br < 0) return;
            foreach (var arg in part.Substring(br + 1, part.Length - br - 2).Split(';'))
            {
                int e = arg.IndexOf('=');
                string m = arg.Substring(0, e).Trim(), v = arg.Substring(e + 1);
                sets.Add(() => Set(c, m, v, root));
            }
        }

        static Type FindType(string name)
        {
            types ??= typeof(Prefab).Assembly.GetTypes().Where(x => typeof(Component).IsAssignableFrom(x) && !x.IsAbstract).ToDictionary(x => x.Name);
            return types[name];
        }

        static void Set(Component c, string m, string v, GameObject root)
        {
            for (var t = c.GetType(); ; t = t.BaseType)
            {
                var f = t.GetField(m, All);
                if (f != null) { f.SetValue(c, Parse(v, f.FieldType, root)); return; }
            }
        }

        static object Parse(string v, Type t, GameObject root)
        {
            v = v.Trim();
            if (t == typeof(string)) return v;
            if (t.IsArray)
            {
                var items = v.Substring(1, v.Length - 2).Split(',');
                var a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Parse(items[i], t.GetElementType(), root), i);
                return a;
            }
            if (t == typeof(bool)) return bool.Parse(v);
            if (t.IsPrimitive) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            if (t == typeof(Sprite)) return Resources.Load<Sprite>(v);
            if (v.StartsWith("@")) return root.transform.Find(v.Substring(1)).go.GetComponent(t);
            var f = v.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return t == typeof(Vector2) ? new Vector2(f[0], f[1]) : (object)new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
        }
    }
}
