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

        public GameObject(string name) : this(name, true, false)
        {
            transform.Attach(null);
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
            foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(a.type) == null) AddComponent(a.type);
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

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Split('/', 2);
                foreach (var r in Engine.Roots)
                {
                    var t = r.name == parts[0] ? r.transform.Find(parts[1]) : null;
                    if (t is object && t.go.activeInHierarchy) return t.go;
                }
                return null;
            }
            return Engine.Roots.Select(r => Search(r, name)).FirstOrDefault(g => g is object);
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

        public void StopAllCoroutines()
        {
            foreach (var c in Engine.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
        }
    }
}
