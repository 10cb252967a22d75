// Stand-in for UnityEngine (the Unity engine): Object (Unity's == null after Destroy, Instantiate of a GameObject with reference remapping, Destroy)
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        internal readonly int id = ++lastId;
        internal bool dead;

        public virtual string name { get; set; }

        /// <summary>
        /// 和 == 一致：销毁后等于 null
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || other == null && dead;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public static bool operator ==(Object left, Object right)
        {
            bool leftMissing = ReferenceEquals(left, null) || left.dead;
            bool rightMissing = ReferenceEquals(right, null) || right.dead;
            if (leftMissing || rightMissing)
            {
                return leftMissing && rightMissing;
            }
            return ReferenceEquals(left, right);
        }

        public static bool operator !=(Object left, Object right)
        {
            return !(left == right);
        }

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.destroyQueue.Add(obj);
            }
        }

        /// <summary>
        /// Only a GameObject can be passed here. Unity's Instantiate also takes a component or any
        /// other Object and returns a copy of the same type.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            return Clone(original, null, true);
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Clone(original, parent, true);
        }

        /// <summary>
        /// 复制物体及子物体，组件的序列化字段里指向原物体内部的引用改指向副本
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent, bool inScene)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject copy = CloneTree(original, copies, inScene);
            foreach (KeyValuePair<object, object> pair in copies)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, pair.Value, copies);
                }
            }
            copy.name = original.name + "(Clone)";
            copy.transform.Attach(parent);
            if (inScene)
            {
                foreach (object clone in copies.Values)
                {
                    if (clone is MonoBehaviour behaviour)
                    {
                        Engine.behaviours.Add(behaviour);
                    }
                }
                if (copy.activeInHierarchy)
                {
                    copy.Activate();
                }
            }
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<object, object> copies, bool inScene)
        {
            Transform originalTransform = original.transform;
            GameObject copy = new GameObject(original.name, inScene, originalTransform is RectTransform);
            copy.tag = original.tag;
            copy.active = original.active;
            Transform copyTransform = copy.transform;
            copyTransform.localPosition = originalTransform.localPosition;
            copyTransform.m_LocalRotation = originalTransform.m_LocalRotation;
            copyTransform.localScale = originalTransform.localScale;
            if (originalTransform is RectTransform originalRect)
            {
                RectTransform copyRect = (RectTransform)copyTransform;
                copyRect.sizeDelta = originalRect.sizeDelta;
                copyRect.pivot = originalRect.pivot;
            }
            copies[original] = copy;
            copies[originalTransform] = copyTransform;
            foreach (Component component in original.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.go = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (GameObject child in original.Children())
            {
                CloneTree(child, copies, inScene).transform.Attach(copyTransform);
            }
            return copy;
        }

        private static void CopyFields(object original, object copy, Dictionary<object, object> copies)
        {
            for (Type type = original.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(copy, Remap(field.GetValue(original), copies));
                    }
                }
            }
        }

        /// <summary>
        /// Unity 会复制的字段：public 或 [SerializeField]，值类型、字符串、Object 或它们的数组
        /// </summary>
        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
            {
                return false;
            }
            Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            // Unity also copies List<T> fields and fields whose type is a [Serializable] class.
            // This check rejects both, so the clone keeps whatever its own field initializers and
            // constructor gave those fields.
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type);
        }

        private static object Remap(object value, Dictionary<object, object> copies)
        {
            if (value is Object original)
            {
                object copy;
                if (copies.TryGetValue(original, out copy))
                {
                    return copy;
                }
                return original;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), copies), i);
                }
                return copy;
            }
            return value;
        }
    }
}
