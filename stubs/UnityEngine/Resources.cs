// Stand-in for UnityEngine (the Unity engine): Resources (prefab/view files, text assets, blank sprites), TextAsset, the prefab text loader
using System;
using System.Collections;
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

        public static Object Load(string path, Type type)
        {
            if (type == typeof(Sprite)) return Get("s:" + path, () => new Sprite { name = Path.GetFileName(path) });
            string f = Path.Combine(Root, path);
            if (File.Exists(f + ".prefab") && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)))
            {
                var g = (GameObject)Get(path, () => Prefab.Load(Path.GetFileName(path), File.ReadAllLines(f + ".prefab")));
                return typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : g;
            }
            foreach (var ext in new[] { ".json", ".txt" })
            {
                if (File.Exists(f + ext) && type.IsAssignableFrom(typeof(TextAsset)))
                {
                    return Get("t:" + path, () => new TextAsset(File.ReadAllText(f + ext)) { name = Path.GetFileName(path) });
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal)
                .Select(x => Path.GetRelativePath(Root, x)).Select(x => Path.ChangeExtension(x, null).Replace('\\', '/'))
                .Distinct().Select(x => Load(x, typeof(T)) as T).Where(x => x != null).ToArray();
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
        static Dictionary<string, Type> types, full;
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject Load(string name, string[] lines)
        {
            var stack = new List<GameObject>();
            var sets = new List<Action>();
            foreach (var raw in lines)
            {
                var line = raw.TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                var parts = line.Trim().Split(" | ").Select(x => x.Trim()).ToArray();
                var inst = parts.Skip(1).FirstOrDefault(x => x.StartsWith("@"));
                GameObject g;
                if (inst != null)
                {
                    var src = Resources.Load<GameObject>(inst.Substring(1)) ?? throw new Exception("no prefab " + inst + " in " + name);
                    g = (GameObject)Object.Clone(src, null, false);
                    g.name = parts[0];
                }
                else g = new GameObject(parts[0], false, true);
                if (stack.Count == 0) g.name = name;
                else g.transform.Attach(stack[depth - 1].transform);
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(g);
                foreach (var part in parts.Skip(1)) Apply(g, part, inst != null, stack[0], sets);
            }
            foreach (var s in sets) s();
            return stack[0];
        }

        static void Apply(GameObject g, string part, bool inst, GameObject root, List<Action> sets)
        {
            var t = g.transform;
            var rt = t as RectTransform;
            int eq = part.IndexOf('='), br = part.IndexOf('(');
            string key = eq > 0 && (br < 0 || eq < br) ? part.Substring(0, eq) : null, val = key == null ? null : part.Substring(eq + 1);
            switch (key ?? part)
            {
                case "inactive": g.active = false; return;
                case "pos": t.lp = (Vector3)Parse(val, typeof(Vector3), root); return;
                case "scale": t.ls = (Vector3)Parse(val, typeof(Vector3), root); return;
                case "size": rt.sizeDelta = (Vector2)Parse(val, typeof(Vector2), root); return;
                case "pivot": rt.pivot = (Vector2)Parse(val, typeof(Vector2), root); return;
                case "anchored": rt.anchoredPosition = (Vector2)Parse(val, typeof(Vector2), root); return;
            }
            if (part.StartsWith("@")) return;
            string tn = (br < 0 ? part : part.Substring(0, br)).Trim();
            var type = FindType(tn);
            var c = (inst ? g.GetComponent(type) : null) ?? g.AddComponent(type);
            if (br < 0) return;
            foreach (var arg in part.Substring(br + 1, part.LastIndexOf(')') - br - 1).Split(';'))
            {
                if (arg.Trim().Length == 0) continue;
                int e = arg.IndexOf('=');
                string m = arg.Substring(0, e).Trim(), v = arg.Substring(e + 1);
                sets.Add(() => Set(c, m, v, root));
            }
        }

        static Type FindType(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                full = new Dictionary<string, Type>();
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] all;
                    try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                    foreach (var t in all.Where(x => typeof(Component).IsAssignableFrom(x) && !x.IsAbstract))
                    {
                        full[t.FullName] = t;
                        types[t.Name] = types.ContainsKey(t.Name) ? null : t;
                    }
                }
            }
            return full.TryGetValue(name, out var r) || types.TryGetValue(name, out r) && r != null ? r : throw new Exception("unknown or ambiguous component type " + name + " (use the full name)");
        }

        static void Set(Component c, string m, string v, GameObject root)
        {
            for (var t = c.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(m, All);
                if (f != null && Object.Serialized(f)) { f.SetValue(c, Parse(v, f.FieldType, root)); return; }
                var p = t.GetProperty(m, All);
                if (p != null && p.CanWrite) { p.SetValue(c, Parse(v, p.PropertyType, root)); return; }
            }
            throw new Exception(c.GetType().Name + " has no serialized field or settable property " + m);
        }

        static object Parse(string v, Type t, GameObject root)
        {
            v = v.Trim();
            if (t == typeof(string)) return v;
            bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            if (t.IsArray || list)
            {
                var et = list ? t.GetGenericArguments()[0] : t.GetElementType();
                var items = Split(v.Substring(1, v.Length - 2)).Select(x => Parse(x, et, root)).ToArray();
                var a = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return list ? Activator.CreateInstance(t, a) : a;
            }
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t == typeof(bool)) return bool.Parse(v);
            if (t.IsPrimitive) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color))
            {
                var f = Split(v.Trim('(', ')')).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
                return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v == "" || v == "null") return null;
                if (v.StartsWith("res:")) return Resources.Load(v.Substring(4), t) ?? throw new Exception("no resource " + v);
                if (v.StartsWith("@"))
                {
                    var tr = v.Length == 1 ? root.transform : root.transform.Find(v.Substring(1));
                    var o = tr == null ? null : t == typeof(GameObject) ? tr.go : (Object)tr.go.GetComponent(t);
                    return o ?? throw new Exception("no " + t.Name + " at " + v + " in " + root.name);
                }
                if (t == typeof(Sprite)) return Resources.Load<Sprite>(v);
            }
            throw new Exception("cannot read " + t.Name + " from '" + v + "'");
        }

        static List<string> Split(string s)
        {
            var r = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || s[i] == ',' && depth == 0)
                {
                    var x = s.Substring(start, i - start).Trim();
                    if (x.Length > 0 || i < s.Length) r.Add(x);
                    start = i + 1;
                }
                else if (s[i] == '(' || s[i] == '[') depth++;
                else if (s[i] == ')' || s[i] == ']') depth--;
            }
            return r;
        }
    }
}
