// Stand-in for UnityEngine's rendering components (Renderer, SpriteRenderer, MeshRenderer, ParticleSystem,
// Camera, Canvas): plain holders of their settings; nothing is drawn. Camera maps points with
// orthographic math on its position and the Screen size.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
        public Material material { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        /// <summary>Drawn size for sliced/tiled sprites.</summary>
        public Vector2 size { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    /// <summary>No particles are made; only whether it is playing is kept.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>Half the view height in world units.</summary>
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// The enabled camera on an active object tagged "MainCamera"; failing that the first enabled
        /// camera; null when there is none.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                // FindObjectsOfType gives only live components on active objects.
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (!camera.enabled)
                    {
                        continue;
                    }
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                    if (first == null)
                    {
                        first = camera;
                    }
                }
                return first;
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public int scaledPixelWidth => Screen.width;
        public int scaledPixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>World point to pixels (origin bottom-left); z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 rel = position - transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                (rel.x / halfWidth + 1f) * 0.5f * pixelWidth,
                (rel.y / halfHeight + 1f) * 0.5f * pixelHeight,
                rel.z);
        }

        /// <summary>Pixels (origin bottom-left, z = distance in front of the camera) to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                cam.x + (position.x / pixelWidth * 2f - 1f) * halfWidth,
                cam.y + (position.y / pixelHeight * 2f - 1f) * halfHeight,
                cam.z + position.z);
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2,
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }

        /// <summary>There is no layout to bring up to date.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }
}
