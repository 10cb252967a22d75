// Stand-in for UnityEngine (the Unity engine): GameObject (hierarchy activation, components), Component, Behaviour, MonoBehaviour (coroutines)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool scene;
        internal bool active = true;

        public GameObject(string name) : this(name, true, false)
        {
            transform.Attach(null);
        }

        /// <summary>
        /// inScene 为 false 时是预制体，不进场景，组件不收消息
        /// </summary>
        internal GameObject(string name, bool inScene, bool withRectTransform)
        {
            this.name = name;
            scene = inScene;
            transform = withRectTransform ? new RectTransform() : new Transform();
            transform.go = this;
            components.Add(transform);
        }

        public Transform transform { get; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            if (!scene || dead)
            {
                return;
            }
            if (!wasActive && activeInHierarchy)
            {
                Activate();
            }
            else if (wasActive && !activeInHierarchy)
            {
                Deactivate();
            }
        }

        /// <summary>
        /// 在层级里变为激活：组件第一次收到 Awake，每次收到 OnEnable，然后是激活的子物体
        /// </summary>
        internal void Activate()
        {
            foreach (Component component in components.ToArray())
            {
                if (component.dead)
                {
                    continue;
                }
                if (!component.awoken)
                {
                    component.awoken = true;
                    Engine.Send(component, "Awake");
                }
                Engine.Send(component, "OnEnable");
            }
            foreach (GameObject child in Children())
            {
                if (child.active)
                {
                    child.Activate();
                }
            }
        }

        internal void Deactivate()
        {
            foreach (Component component in components.ToArray())
            {
                if (component.awoken)
                {
                    Engine.Send(component, "OnDisable");
                }
                if (component is MonoBehaviour behaviour)
                {
                    Engine.StopCoroutines(behaviour);
                }
            }
            foreach (GameObject child in Children())
            {
                if (child.active)
                {
                    child.Deactivate();
                }
            }
        }

        internal void Kill()
        {
            foreach (Component component in components.ToArray())
            {
                if (component.awoken)
                {
                    Engine.Send(component, "OnDestroy");
                }
            }
            foreach (Component component in components)
            {
                component.dead = true;
            }
            dead = true;
            foreach (GameObject child in Children())
            {
                child.Kill();
            }
        }

        /// <summary>
        /// 子物体的快照（消息里可能增删子物体）
        /// </summary>
        internal GameObject[] Children()
        {
            GameObject[] children = new GameObject[transform.childCount];
            for (int i = 0; i < children.Length; i++)
            {
                children[i] = transform.GetChild(i).gameObject;
            }
            return children;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent requirement in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(requirement.type) == null)
                {
                    AddComponent(requirement.type);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.go = this;
            components.Add(component);
            if (scene && component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
            }
            if (scene && activeInHierarchy)
            {
                component.awoken = true;
                Engine.Send(component, "Awake");
                Engine.Send(component, "OnEnable");
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        /// <summary>
        /// 按名字找激活的物体；名字带 "/" 时按根物体下的路径找
        /// </summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] rootAndPath = name.Split('/', 2);
                foreach (GameObject root in Engine.Roots)
                {
                    Transform found = root.name == rootAndPath[0] ? root.transform.Find(rootAndPath[1]) : null;
                    if (found is object && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            return Engine.Roots.Select(root => Search(root, name)).FirstOrDefault(found => found is object);
        }

        private static GameObject Search(GameObject go, string name)
        {
            if (!go.active)
            {
                return null;
            }
            if (go.name == name)
            {
                return go;
            }
            foreach (GameObject child in go.Children())
            {
                GameObject found = Search(child, name);
                if (found is object)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        /// <summary>
        /// Only the getter is overridden, so assigning a component's name stores a separate value
        /// and leaves the game object's name unchanged, unlike Unity, where setting a component's
        /// name renames its game object.
        /// </summary>
        public override string name
        {
            get { return go.name; }
        }

        /// <summary>
        /// This is read-only in this stub. In Unity, Component.tag can also be set, which changes
        /// the game object's tag.
        /// </summary>
        public string tag
        {
            get { return go.tag; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool isActiveAndEnabled
        {
            // This checks only the hierarchy, because this stub has no enabled flag. Unity's
            // isActiveAndEnabled is also false for a disabled behaviour.
            get { return go.activeInHierarchy; }
        }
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
            Coroutine coroutine = new Coroutine();
            coroutine.owner = this;
            coroutine.routine = routine;
            Engine.coroutines.Add(coroutine);
            Engine.Advance(coroutine);
            return coroutine;
        }
    }
}
