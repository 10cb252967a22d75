// Stand-in for UnityEngine (the Unity engine): the player loop (Engine), Time, coroutines and yield instructions, message dispatch, ResourceRequest
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// 帧循环：每帧依次 Start、Update、协程、LateUpdate、帧末协程，最后销毁本帧 Destroy 的物体
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Each Step advances Time.time by exactly this fixed 1/30 s, and Time.deltaTime always
        /// equals it; in Unity both follow the real frame time.
        /// </summary>
        private const float FrameTime = 1f / 30f;

        public static event Action Resetting;

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageMethods = new Dictionary<(Type, string), MethodInfo>();
        private static long frameCount;
        private static bool atEndOfFrame;

        public static List<GameObject> Roots { get; } = new List<GameObject>();

        public static int Errors { get; internal set; }

        public static void Reset()
        {
            //OnDestroy 里可能又建了物体，最多清五遍
            for (int k = 0; k < 5 && Roots.Count > 0; k++)
            {
                foreach (GameObject root in Roots.ToArray())
                {
                    DestroyNow(root);
                }
            }
            Roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            frameCount = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Input.Clear();
            Resources.cache.Clear();
            PlayerPrefs.data = null;
            Resetting?.Invoke();
        }

        public static void Run(float seconds)
        {
            long endFrame = frameCount + (long)Math.Ceiling(seconds / FrameTime - 1e-4);
            while (frameCount < endFrame)
            {
                Step();
            }
        }

        public static void Step()
        {
            frameCount++;
            Time.time = (float)(frameCount * (double)FrameTime);
            Time.deltaTime = FrameTime;
            Input.Begin();
            behaviours.RemoveAll(behaviour => behaviour.dead);
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.dead && !behaviour.started && behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            SendToStarted("Update");
            RunCoroutines(false);
            SendToStarted("LateUpdate");
            RunCoroutines(true);
            while (destroyQueue.Count > 0)
            {
                Object target = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(target);
            }
            Input.End();
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.dead && behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, message);
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            atEndOfFrame = endOfFrame;
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.owner == null)
                {
                    coroutine.done = true;
                }
                if (!coroutine.done && IsReady(coroutine))
                {
                    Advance(coroutine);
                }
            }
            coroutines.RemoveAll(coroutine => coroutine.done);
            atEndOfFrame = false;
        }

        /// <summary>
        /// 协程等的东西到了没有：WaitForEndOfFrame 等到帧末，WaitForSeconds 等到时间，其他（null、ResourceRequest）等到下一帧
        /// </summary>
        private static bool IsReady(Coroutine coroutine)
        {
            if (coroutine.waitFor is WaitForEndOfFrame)
            {
                return atEndOfFrame && (coroutine.yieldFrame < frameCount || !coroutine.yieldedAtEndOfFrame);
            }
            if (atEndOfFrame || coroutine.yieldFrame >= frameCount)
            {
                return false;
            }
            if (coroutine.waitFor is WaitForSeconds)
            {
                return Time.time >= coroutine.resumeTime - 1e-4f;
            }
            return true;
        }

        internal static void Advance(Coroutine coroutine)
        {
            bool hasMore;
            try
            {
                hasMore = coroutine.routine.MoveNext();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                coroutine.done = true;
                return;
            }
            if (!hasMore)
            {
                coroutine.done = true;
                return;
            }
            coroutine.waitFor = coroutine.routine.Current;
            coroutine.yieldFrame = frameCount;
            coroutine.yieldedAtEndOfFrame = atEndOfFrame;
            if (coroutine.waitFor is WaitForSeconds delay)
            {
                coroutine.resumeTime = Time.time + delay.seconds;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.done = true;
                }
            }
        }

        /// <summary>
        /// 按名字调用组件的消息方法（Awake、Start、Update...），找不到就不调用
        /// </summary>
        internal static void Send(Component component, string message)
        {
            Type componentType = component.GetType();
            MethodInfo method;
            if (!messageMethods.TryGetValue((componentType, message), out method))
            {
                for (Type declaringType = componentType; method == null && declaringType != typeof(Component); declaringType = declaringType.BaseType)
                {
                    method = declaringType.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messageMethods[(componentType, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(component, null);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target == null)
            {
                return;
            }
            if (target is GameObject go)
            {
                if (go.scene && go.activeInHierarchy)
                {
                    go.Deactivate();
                }
                go.transform.Detach();
                go.Kill();
                return;
            }
            Component component = (Component)target;
            if (component.gameObject.scene && component.awoken && component.gameObject.activeInHierarchy)
            {
                Send(component, "OnDisable");
            }
            if (component.awoken)
            {
                Send(component, "OnDestroy");
            }
            component.dead = true;
            component.gameObject.components.Remove(component);
        }

        /// <summary>
        /// 场景里所有 T 组件，按层级先序
        /// </summary>
        internal static IEnumerable<T> Scene<T>() where T : Component
        {
            Stack<GameObject> stack = new Stack<GameObject>();
            for (int i = Roots.Count - 1; i >= 0; i--)
            {
                stack.Push(Roots[i]);
            }
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                foreach (Component component in go.components.ToArray())
                {
                    if (component is T found)
                    {
                        yield return found;
                    }
                }
                GameObject[] children = go.Children();
                for (int i = children.Length - 1; i >= 0; i--)
                {
                    stack.Push(children[i]);
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal float resumeTime;
        internal long yieldFrame;
        internal bool yieldedAtEndOfFrame;
        internal bool done;
    }

    /// <summary>
    /// 资源同步读取，请求一开始就完成
    /// </summary>
    public class ResourceRequest
    {
        /// <summary>
        /// Unity's request usually reports isDone false until loading finishes on a later frame.
        /// Here, a coroutine that yields one resumes on the next frame, just as after yield null.
        /// </summary>
        public bool isDone
        {
            get { return true; }
        }
    }
}
