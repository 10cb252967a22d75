// Stand-in for UnityEngine (the Unity engine): GameObject (hierarchy activation, components), Component, Behaviour, MonoBehaviour (coroutines)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool scene, active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components) : this(name, true, false)
        {
            transform.Attach(null);
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool scene, bool rect)
        {
            this.name = name; this.scene = scene;
            transform = rect ? new RectTransform() : new Transform();
            transform.go = this; comps.Add(transform);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.p is null || transform.p.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (!scene || dead) return;
            if (!was && activeInHierarchy) Activate();
            else if (was && !activeInHierarchy) Deactivate();
        }

        internal void Activate()
        {
            foreach (var c in comps.ToArray())
            {
                if (c.dead) continue;
                if (!c.awoken) { c.awoken = true; Engine.Send(c, "Awake"); }
                if (!(c is Behaviour b) || b.enabled) Engine.Send(c, "OnEnable");
            }
            foreach (var k in transform.kids.ToArray()) if (k.go.active) k.go.Activate();
        }

        internal void Deactivate()
        {
            foreach (var c in comps.ToArray())
            {
                if (c.awoken && (!(c is Behaviour b) || b.enabled)) Engine.Send(c, "OnDisable");
                if (c is MonoBehaviour m) m.StopAllCoroutines();
            }
            foreach (var k in transform.kids.ToArray()) if (k.go.active) k.go.Deactivate();
        }

        internal void Kill()
        {
            foreach (var c in comps.ToArray()) if (c.awoken) Engine.Send(c, "OnDestroy");
            foreach (var c in comps) c.dead = true;
            dead = true;
            foreach (var k in transform.kids.ToArray()) k.go.Kill();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform))
            {
                var old = transform;
                var r = new RectTransform { go = this, p = old.p, lp = old.lp, lr = old.lr, ls = old.ls };
                r.kids.AddRange(old.kids);
                foreach (var k in r.kids) k.p = r;
                if (old.p is object) old.p.kids[old.p.kids.IndexOf(old)] = r;
                comps[comps.IndexOf(old)] = r; transform = r;
                return r;
            }
            foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in a.types) if (t != null && !typeof(Transform).IsAssignableFrom(t) && GetComponent(t) == null) AddComponent(t);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this; comps.Add(c);
            if (scene && c is MonoBehaviour m) Engine.behaviours.Add(m);
            if (scene && activeInHierarchy)
            {
                c.awoken = true; Engine.Send(c, "Awake");
                if (!(c is Behaviour b) || b.enabled) Engine.Send(c, "OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool all)
        {
            if (all || activeInHierarchy) list.AddRange(comps.OfType<T>());
            foreach (var k in transform.kids) k.go.Collect(list, all);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is object; t = t.p)
            {
                if (t.go.activeInHierarchy && t.go.GetComponent<T>() is T x) return x;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var r in Engine.Roots)
                {
                    var t = r.name != parts[0] ? null : parts.Length == 1 ? r.transform : r.transform.Find(parts[1]);
                    if (t is object && t.go.activeInHierarchy) return t.go;
                }
                return null;
            }
            foreach (var r in Engine.Roots)
            {
                var g = Search(r, name);
                if (g is object) return g;
            }
            return null;
        }

        static GameObject Search(GameObject g, string name)
        {
            if (!g.active) return null;
            if (g.name == name) return g;
            foreach (var k in g.transform.kids)
            {
                var f = Search(k.go, name);
                if (f is object) return f;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (value == m_Enabled) return;
                m_Enabled = value;
                if (go.scene && awoken && !dead && go.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => m_Enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Engine.coroutines) if (!c.done && ReferenceEquals(c.owner, this) && c.stack.Last() == routine) c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Engine.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
        }
    }
}
