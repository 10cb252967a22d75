// Stand-in for UnityEngine.UI (Unity UI): ScrollRect (content moved by drags, normalizedPosition kept in step with content.anchoredPosition)
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();
        private Vector3 prevPosition;

        private Vector2 Hidden
        {
            get { return content.rect.size - (viewport != null ? viewport : (RectTransform)transform).rect.size; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        private float GetNormalized(int axis)
        {
            Vector2 h = Hidden, p = content.anchoredPosition;
            float hidden = axis == 0 ? h.x : h.y;
            return hidden > 0 ? -(axis == 0 ? p.x : p.y) / hidden : 0;
        }

        private void SetNormalized(float value, int axis)
        {
            Vector2 h = Hidden, p = content.anchoredPosition;
            float n = -(axis == 0 ? h.x : h.y) * value;
            if (Math.Abs((axis == 0 ? p.x : p.y) - n) > 0.01f)
            {
                content.anchoredPosition = axis == 0 ? new Vector2(n, p.y) : new Vector2(p.x, n);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 h = Hidden, p = content.anchoredPosition;
            if (h.x > 0)
            {
                p.x = Math.Clamp(p.x + eventData.delta.x, -h.x, 0);
            }
            if (vertical && h.y > 0)
            {
                p.y = Math.Clamp(p.y + eventData.delta.y, -h.y, 0);
            }
            content.anchoredPosition = p;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        void LateUpdate()
        {
            if (content.anchoredPosition != prevPosition)
            {
                prevPosition = content.anchoredPosition;
                onValueChanged.Invoke(normalizedPosition);
            }
        }
    }
}
