// Stand-in for UnityEngine.UI (Unity UI): ScrollRect (content moved by drags, normalizedPosition kept in step with content.anchoredPosition)
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public RectTransform viewport;
        /// <summary>
        /// There is no horizontal switch here, so x scrolls whenever the content is wider than the
        /// view; Unity's ScrollRect also has a horizontal flag.
        /// </summary>
        public bool vertical = true;
        private readonly ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector3 m_PrevPosition;

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>
        /// 内容比视口大出的部分，也就是能滚动的距离
        /// </summary>
        private Vector2 HiddenSize
        {
            get
            {
                RectTransform view = viewport != null ? viewport : (RectTransform)transform;
                return content.rect.size - view.rect.size;
            }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalizedPosition(0), GetNormalizedPosition(1)); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        private float GetNormalizedPosition(int axis)
        {
            Vector2 hiddenSize = HiddenSize;
            Vector2 position = content.anchoredPosition;
            float hidden = axis == 0 ? hiddenSize.x : hiddenSize.y;
            return hidden > 0 ? -(axis == 0 ? position.x : position.y) / hidden : 0;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            Vector2 hiddenSize = HiddenSize;
            Vector2 position = content.anchoredPosition;
            float newPosition = -(axis == 0 ? hiddenSize.x : hiddenSize.y) * value;
            if (Math.Abs((axis == 0 ? position.x : position.y) - newPosition) > 0.01f)
            {
                content.anchoredPosition = axis == 0 ? new Vector2(newPosition, position.y) : new Vector2(position.x, newPosition);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Content follows the drag exactly and stops hard at the edges. Unity's ScrollRect by
        /// default adds elastic overshoot and keeps gliding with inertia after release.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 hiddenSize = HiddenSize;
            Vector2 position = content.anchoredPosition;
            if (hiddenSize.x > 0)
            {
                position.x = Math.Clamp(position.x + eventData.delta.x, -hiddenSize.x, 0);
            }
            if (vertical && hiddenSize.y > 0)
            {
                position.y = Math.Clamp(position.y + eventData.delta.y, -hiddenSize.y, 0);
            }
            content.anchoredPosition = position;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        void LateUpdate()
        {
            if (content.anchoredPosition != m_PrevPosition)
            {
                m_PrevPosition = content.anchoredPosition;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }
    }
}
