// Plain stand-in for Unity's Renderer, SpriteRenderer, Camera and Screen. Nothing is drawn: renderers keep
// what is set and report bounds from their transform (a sprite's bounds scaled by lossyScale, centred at the
// position); a camera maps screen and viewport points to the world from its transform and Screen's size; Screen is
// 1080x1920 (portrait) unless the host calls Screen.SetResolution.

namespace UnityEngine
{
    public class Renderer : Component
    {
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var b = sprite.bounds;
                var s = transform.lossyScale;
                var size = Vector3.Scale(b.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.position, size);
            }
        }
    }

    public sealed class Camera : Behaviour
    {
        [field: SerializeField] public bool orthographic { get; set; }
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; } = 60f;
        /// <summary>Screen width / height.</summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // Half the view's height at distance z in front of the camera.
        float HalfHeight(float z) { return orthographic ? orthographicSize : z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            var local = new Vector3((p.x * 2f - 1f) * h * aspect, (p.y * 2f - 1f) * h, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
    }

    public static class Screen
    {
        static Screen() { Reset(); Engine.OnReset += Reset; }
        static void Reset() { SetResolution(1080, 1920, true); }

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height;
        }
    }
}
