// Stand-in for UnityEngine (the Unity engine): Transform and RectTransform (hierarchy, local/world space, Find by path, siblings), RectTransformUtility
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        internal Transform()
        {
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Transform parent { get => p; set => SetParent(value); }
        public Transform root => p is null ? this : p.root;
        public int childCount => kids.Count;

        public Vector3 position
        {
            get => p is null ? lp : p.TransformPoint(lp);
            set => lp = p is null ? value : p.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => p is null ? lr : p.rotation * lr;
            set => lr = p is null ? value : Quaternion.Inverse(p.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 v)
        {
            v = lp + lr * Vector3.Scale(ls, v);
            return p is null ? v : p.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 v)
        {
            if (p is object) v = p.InverseTransformPoint(v);
            v = Quaternion.Inverse(lr) * (v - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform GetChild(int index) => kids[index];

        public Transform Find(string path)
        {
            var t = this;
            foreach (var n in path.Split('/'))
            {
                t = t.kids.Find(k => k.go.name == n);
                if (t is null) return null;
            }
            return t;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, p)) return;
            var wp = position; var wr = rotation; var ws = lossyScale;
            bool was = go.activeInHierarchy;
            Detach();
            Attach(parent);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                if (p is object) { var s = p.lossyScale; ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z)); }
                else ls = ws;
            }
            if (!go.scene || go.dead) return;
            bool now = go.activeInHierarchy;
            if (now && !was) go.Activate();
            else if (was && !now) go.Deactivate();
        }

        internal void Attach(Transform parent)
        {
            p = parent;
            if (parent is object) parent.kids.Add(this);
            else if (go.scene) Engine.Roots.Add(go);
        }

        internal void Detach()
        {
            if (p is object) p.kids.Remove(this);
            else Engine.Roots.Remove(go);
            p = null;
        }

        public void SetAsLastSibling()
        {
            if (p is object) { p.kids.Remove(this); p.kids.Add(this); }
            else if (Engine.Roots.Remove(go)) Engine.Roots.Add(go);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public Vector2 anchoredPosition
        {
            get => (Vector2)lp - Anchor();
            set { var a = Anchor(); lp = new Vector3(value.x + a.x, value.y + a.y, lp.z); }
        }

        Vector2 Anchor() => p is RectTransform r ? r.rect.center : Vector2.zero;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
