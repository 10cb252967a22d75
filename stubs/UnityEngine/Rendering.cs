// Stand-in for UnityEngine (the Unity engine): Camera (orthographic screen/world mapping on a 720x1280 screen), Renderer, SpriteRenderer, SpriteMask, Sprite, Texture2D, Animation, ParticleSystem (nothing is drawn)
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Screen mapping uses this fixed 720 by 1280 size, whereas Unity maps with the current
        /// screen's pixel size.
        /// </summary>
        private const float SCREEN_WIDTH = 720;
        private const float SCREEN_HEIGHT = 1280;

        public bool orthographic = true;
        public float orthographicSize = 6.4f;
        public float depth;

        /// <summary>
        /// 标了 MainCamera 的相机，没有就用最先创建的相机
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera tagged = null;
                Camera first = null;
                foreach (Camera camera in Engine.Scene<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.tag == "MainCamera" && (tagged is null || camera.id < tagged.id))
                    {
                        tagged = camera;
                    }
                    if (first is null || camera.id < first.id)
                    {
                        first = camera;
                    }
                }
                // Falls back to the first created camera, even an inactive one, where Unity gives
                // null when no enabled camera is tagged MainCamera.
                return tagged ?? first;
            }
        }

        private float PixelsPerUnit
        {
            get { return SCREEN_HEIGHT / (2 * orthographicSize); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 screenPoint)
        {
            Vector3 cameraPos = transform.position;
            return new Vector3(cameraPos.x + (screenPoint.x - SCREEN_WIDTH / 2f) / PixelsPerUnit,
                cameraPos.y + (screenPoint.y - SCREEN_HEIGHT / 2f) / PixelsPerUnit, cameraPos.z + screenPoint.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 worldPoint)
        {
            Vector3 cameraPos = transform.position;
            return new Vector3((worldPoint.x - cameraPos.x) * PixelsPerUnit + SCREEN_WIDTH / 2f,
                (worldPoint.y - cameraPos.y) * PixelsPerUnit + SCREEN_HEIGHT / 2f, worldPoint.z - cameraPos.z);
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public enum SpriteMaskInteraction
    {
        VisibleInsideMask = 1
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;
        public bool flipX;
        public bool flipY;
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // The pivot, pixelsPerUnit and texture pixels are ignored here, unlike Unity, where
            // the sprite keeps them.
            return new Sprite { name = texture.name, rect = rect };
        }
    }

    /// <summary>
    /// 只记大小，像素没有人读
    /// </summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }

        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }
    }

    /// <summary>
    /// 动画播一秒
    /// </summary>
    public class Animation : Behaviour
    {
        private float m_EndTime = -1;

        public bool isPlaying
        {
            get { return Time.time < m_EndTime; }
        }

        public bool Play()
        {
            m_EndTime = Time.time + 1;
            return true;
        }

        public void Stop()
        {
            m_EndTime = -1;
        }
    }

    /// <summary>
    /// 特效播一秒
    /// </summary>
    public class ParticleSystem : Component
    {
        private float m_EndTime = -1;

        public bool isPlaying
        {
            get { return Time.time < m_EndTime; }
        }

        public void Play()
        {
            m_EndTime = Time.time + 1;
        }
    }
}
