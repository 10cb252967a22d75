// Stand-in for UnityEngine (the Unity engine): Object (Unity's == null after Destroy, Instantiate with reference remapping, Destroy)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal bool dead;

        public virtual string name { get; set; }

        public override bool Equals(object o) => ReferenceEquals(this, o) || o == null && dead;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static bool operator ==(Object a, Object b)
        {
            bool x = !a, y = !b;
            return x || y ? x && y : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.dead;

        public static void Destroy(Object obj)
        {
            if (obj) Engine.pending.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, true);

        internal static Object Clone(Object original, Transform parent, bool scene)
        {
            var src = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<object, object>();
            var copy = CloneTree(src, map, scene);
            foreach (var kv in map)
            {
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
            }
            copy.name = src.name + "(Clone)";
            copy.transform.Attach(parent);
            if (scene)
            {
                foreach (var v in map.Values) if (v is MonoBehaviour m) Engine.behaviours.Add(m);
                if (copy.activeInHierarchy) copy.Activate();
            }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, bool scene)
        {
            var st = src.transform;
            var g = new GameObject(src.name, scene, st is RectTransform) { tag = src.tag };
            g.active = src.active;
            var t = g.transform;
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            if (st is RectTransform sr) { var r = (RectTransform)t; r.sizeDelta = sr.sizeDelta; r.pivot = sr.pivot; }
            map[src] = g; map[st] = t;
            foreach (var c in src.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g; g.comps.Add(n); map[c] = n;
            }
            foreach (var k in st.kids)
            {
                var child = CloneTree(k.go, map, scene).transform;
                child.p = t; t.kids.Add(child);
            }
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f)) f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) return false;
            var t = f.FieldType;
            if (t.IsArray) t = t.GetElementType();
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (v is Array a)
            {
                var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Remap(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList l && !(v is string))
            {
                var r = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) r.Add(Remap(x, map));
                return r;
            }
            return v;
        }
    }
}
