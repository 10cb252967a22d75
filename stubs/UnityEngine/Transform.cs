// Stand-in for UnityEngine (the Unity engine): Transform and RectTransform (hierarchy, local/world space, Find by path, siblings), RectTransformUtility
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform m_Parent;
        private readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition;
        private Vector3 m_LocalScale = Vector3.one;
        internal Quaternion m_LocalRotation = Quaternion.identity;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get
            {
                if (m_Parent is null)
                {
                    return this;
                }
                return m_Parent.root;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Vector3 position
        {
            get
            {
                if (m_Parent is null)
                {
                    return m_LocalPosition;
                }
                return m_Parent.TransformPoint(m_LocalPosition);
            }
            set
            {
                if (m_Parent is null)
                {
                    m_LocalPosition = value;
                }
                else
                {
                    m_LocalPosition = m_Parent.InverseTransformPoint(value);
                }
            }
        }

        public Quaternion rotation
        {
            get
            {
                if (m_Parent is null)
                {
                    return m_LocalRotation;
                }
                return m_Parent.rotation * m_LocalRotation;
            }
            set
            {
                if (m_Parent is null)
                {
                    m_LocalRotation = value;
                }
                else
                {
                    m_LocalRotation = Quaternion.Inverse(m_Parent.rotation) * value;
                }
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (m_Parent is null)
                {
                    return m_LocalScale;
                }
                return Scale(m_Parent.lossyScale, m_LocalScale);
            }
        }

        public Vector3 TransformPoint(Vector3 localPoint)
        {
            Vector3 point = m_LocalPosition + m_LocalRotation * Scale(m_LocalScale, localPoint);
            if (m_Parent is null)
            {
                return point;
            }
            return m_Parent.TransformPoint(point);
        }

        public Vector3 InverseTransformPoint(Vector3 worldPoint)
        {
            Vector3 point = worldPoint;
            if (m_Parent is object)
            {
                point = m_Parent.InverseTransformPoint(point);
            }
            point = Quaternion.Inverse(m_LocalRotation) * (point - m_LocalPosition);
            return new Vector3(Divide(point.x, m_LocalScale.x), Divide(point.y, m_LocalScale.y), Divide(point.z, m_LocalScale.z));
        }

        private static Vector3 Scale(Vector3 first, Vector3 second)
        {
            return new Vector3(first.x * second.x, first.y * second.y, first.z * second.z);
        }

        //缩放为 0 时当作 0，不出无穷大
        private static float Divide(float dividend, float divisor)
        {
            if (divisor == 0)
            {
                return 0;
            }
            return dividend / divisor;
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string childName in path.Split('/'))
            {
                found = found.m_Children.Find(child => child.go.name == childName);
                if (found is null)
                {
                    return null;
                }
            }
            return found;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// 换父节点；激活状态因此改变时发 OnEnable/OnDisable
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent))
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = go.activeInHierarchy;
            Detach();
            Attach(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                if (m_Parent is object)
                {
                    Vector3 parentScale = m_Parent.lossyScale;
                    m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                }
                else
                {
                    m_LocalScale = worldScale;
                }
            }
            if (!go.scene || go.dead)
            {
                return;
            }
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive)
            {
                go.Activate();
            }
            else if (wasActive && !isActive)
            {
                go.Deactivate();
            }
        }

        internal void Attach(Transform parent)
        {
            m_Parent = parent;
            if (parent is object)
            {
                parent.m_Children.Add(this);
            }
            else if (go.scene)
            {
                Engine.Roots.Add(go);
            }
        }

        internal void Detach()
        {
            if (m_Parent is object)
            {
                m_Parent.m_Children.Remove(this);
            }
            else
            {
                Engine.Roots.Remove(go);
            }
            m_Parent = null;
        }

        public void SetAsLastSibling()
        {
            if (m_Parent is object)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Add(this);
            }
            else if (Engine.Roots.Remove(go))
            {
                Engine.Roots.Add(go);
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - Anchor(); }
            set
            {
                Vector2 anchor = Anchor();
                localPosition = new Vector3(value.x + anchor.x, value.y + anchor.y, localPosition.z);
            }
        }

        //锚点取父节点矩形的中心
        private Vector2 Anchor()
        {
            // Unity places a child from its own anchorMin and anchorMax inside the parent rect;
            // this stub has no such fields, so the parent centre always serves.
            RectTransform parentRect = parent as RectTransform;
            if (parentRect is null)
            {
                return Vector2.zero;
            }
            return parentRect.rect.center;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The screen point is used directly as a world point, cam is ignored and the result is
            // always true, whereas Unity projects the point through the camera onto the rect plane
            // and can return false.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
