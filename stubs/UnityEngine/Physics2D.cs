// Stand-in for UnityEngine (the Unity engine): Physics2D.OverlapPoint, Collider2D, BoxCollider2D, LayerMask (NameToLayer)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        /// <summary>
        /// 点中的碰撞盒里取最后创建的那个
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D hit = null;
            foreach (BoxCollider2D collider in Engine.Scene<BoxCollider2D>())
            {
                if (collider.isActiveAndEnabled && collider.Contains(point) && (hit is null || collider.id > hit.id))
                {
                    hit = collider;
                }
            }
            return hit;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;

        internal bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.position;
            return Math.Abs(point.x - center.x) <= Math.Abs(size.x * scale.x) / 2
                && Math.Abs(point.y - center.y) <= Math.Abs(size.y * scale.y) / 2;
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> m_LayerNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        //游戏只把层号存进来，没有人读
        public static implicit operator LayerMask(int layer)
        {
            return new LayerMask();
        }

        public static int NameToLayer(string layerName)
        {
            // A name not in the list is appended and gets a new index here, unlike Unity, which
            // returns -1 for a layer that is not defined.
            if (!m_LayerNames.Contains(layerName))
            {
                m_LayerNames.Add(layerName);
            }
            return m_LayerNames.IndexOf(layerName);
        }
    }
}
