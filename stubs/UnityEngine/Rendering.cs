// Stand-in for UnityEngine (the Unity engine): Camera (orthographic screen/world mapping), Renderer, SpriteRenderer, SpriteMask, Sprite, Texture2D, Animation, ParticleSystem (nothing is drawn)
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 6.4f;
        public float depth;

        public static Camera main
        {
            get
            {
                Camera tagged = null, first = null;
                foreach (var c in Engine.Scene<Camera>())
                {
                    if (c.isActiveAndEnabled && c.tag == "MainCamera" && (tagged is null || c.id < tagged.id)) tagged = c;
                    if (first is null || c.id < first.id) first = c;
                }
                return tagged ?? first;
            }
        }

        float Unit => Screen.height / (2 * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / Unit, c.y + (p.y - Screen.height / 2f) / Unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) * Unit + Screen.width / 2f, (w.y - c.y) * Unit + Screen.height / 2f, w.z - c.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public enum SpriteMaskInteraction
    {
        None, VisibleInsideMask
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;
        public bool flipX, flipY;
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { name = texture.name, rect = rect };
    }

    public class Texture2D : Object
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public void Apply() { }
    }

    public class Animation : Behaviour
    {
        float end = -1;

        public bool isPlaying => Time.time < end;

        public bool Play()
        {
            end = Time.time + 1;
            return true;
        }

        public void Stop() => end = -1;
    }

    public class ParticleSystem : Component
    {
        float end = -1;

        public bool isPlaying => Time.time < end;
        public void Play() => end = Time.time + 1;
    }
}
