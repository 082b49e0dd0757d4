// Stand-in for the Unity engine's assets, UI and media (UnityEngine, .UI, .Video, TMPro): they keep the values
// the plug-ins set. An AssetBundle is a folder whose files are its assets, by path.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new(0f, 0f);

        public static Vector2 one => new(1f, 1f);
    }

    public class TextAsset : Object
    {
        public string text { get; set; } = string.Empty;
    }

    public class Sprite : Object { }

    public class RenderTexture : Texture
    {
        public int width;

        public int height;

        /// <summary>
        /// Unity hands out a pooled texture that ReleaseTemporary gives back to the pool; here each
        /// call makes a new object with only its size set, and ReleaseTemporary does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new() { width = width, height = height };

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Camera : Behaviour { }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Unity starts the particle system emitting; here Play has no effect.
        /// </summary>
        public void Play() { }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    [Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0,
        TexCoord1 = 1,
        TexCoord2 = 2,
        TexCoord3 = 4,
        Normal = 8,
        Tangent = 16
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;

        public AdditionalCanvasShaderChannels additionalShaderChannels;

        public int sortingLayerID;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 sizeDelta;
        public Vector2 pivot;
        public Vector2 anchoredPosition;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    /// <summary>
    /// A collider is a sphere of this radius around its game object, which physics queries find.
    /// </summary>
    public class Collider : Component
    {
        public float radius = 0.5f;

        public bool enabled { get; set; } = true;
    }

    public struct RaycastHit
    {
        public Collider collider;

        public Vector3 point;

        public Vector3 normal;

        public float distance;
    }

    public static class Physics
    {
        private static System.Collections.Generic.IEnumerable<Collider> Colliders() => EngineLoop.Objects.OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy);

        /// <summary>
        /// Unlike Unity, layerMask is ignored here and in Raycast, so every enabled collider on an
        /// active game object counts.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) => Colliders().Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.radius).ToArray();

        /// <summary>
        /// Finds the nearest collider the ray enters within maxDistance; as in Unity, a collider the ray starts inside
        /// is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var dir = direction.normalized;
            float best = float.MaxValue;
            foreach (var collider in Colliders())
            {
                var toCenter = collider.transform.position - origin;
                float along = Vector3.Dot(toCenter, dir);
                float missSq = Vector3.Dot(toCenter, toCenter) - along * along;
                float rSq = collider.radius * collider.radius;
                if (along < 0f || missSq > rSq || Vector3.Dot(toCenter, toCenter) < rSq)
                {
                    continue;
                }
                float distance = MathF.Max(0f, along - MathF.Sqrt(rSq - missSq));
                if (distance <= maxDistance && distance < best)
                {
                    best = distance;
                    var point = origin + dir * distance;
                    hitInfo = new RaycastHit { collider = collider, point = point, normal = (point - collider.transform.position).normalized, distance = distance };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public enum KeyCode
    {
        None,
        Space,
        RightAlt
    }

    /// <summary>
    /// Keys are held and released by whoever drives the stand-in; a key is down in the frame after it was pressed.
    /// </summary>
    public static class Input
    {
        private static readonly System.Collections.Generic.Dictionary<KeyCode, int> held = new();

        public static void PressKey(KeyCode key) => held[key] = Time.frameCount + 1;

        public static void ReleaseKey(KeyCode key) => held.Remove(key);

        public static bool anyKey => held.Count > 0;

        public static bool anyKeyDown => held.Values.Any(frame => frame == Time.frameCount);

        public static bool GetKeyDown(KeyCode key) => held.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static bool GetKey(KeyCode key) => held.ContainsKey(key);
    }

    /// <summary>
    /// A bundle is a folder: each file is an asset, named by its path in the folder. Text files load as
    /// TextAssets; other assets are blank objects of the type asked for.
    /// </summary>
    public class AssetBundle : Object
    {
        private string m_folder;

        public static AssetBundle LoadFromFile(string path) => Directory.Exists(path) ? new AssetBundle { m_folder = path, name = Path.GetFileName(path) } : null;

        public string[] GetAllAssetNames() => Directory.GetFiles(m_folder, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(m_folder, f).Replace('\\', '/').ToLowerInvariant()).ToArray();

        public Object LoadAsset(string name, Il2CppSystem.Type type)
        {
            var file = Path.Combine(m_folder, name);
            if (!File.Exists(file))
            {
                return null;
            }
            var asset = (Object)Activator.CreateInstance(type.ManagedType);
            asset.name = Path.GetFileNameWithoutExtension(file);
            if (asset is TextAsset text)
            {
                text.text = File.ReadAllText(file);
            }
            return asset;
        }

        /// <summary>
        /// Unloading does nothing here; in Unity it frees the bundle and, with true, the assets
        /// loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed 0 gives the same sequence on every run, unlike Unity's Random, which
        /// starts from an arbitrary seed; NextDouble never reaches 1, so value and the float Range
        /// never return their top end, which Unity's can.
        /// </summary>
        private static readonly System.Random random = new(0);

        public static float value => (float)random.NextDouble();

        public static float Range(float min, float max) => min + (max - min) * value;

        public static int Range(int min, int max) => random.Next(min, max);

        public static int RandomRangeInt(int min, int max) => Range(min, max);
    }

    public static class Application
    {
        /// <summary>
        /// The pages the game asked the system to open; the stand-in opens no browser.
        /// </summary>
        public static readonly System.Collections.Generic.List<string> m_openedURLs = new();

        public static void OpenURL(string url) => m_openedURLs.Add(url);
    }

    public static class GUIUtility
    {
        /// <summary>
        /// Only a stored string: setting it does not reach the system clipboard as it does in
        /// Unity.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour { }

    public class GraphicRaycaster : MonoBehaviour { }

    public class Graphic : MonoBehaviour
    {
        public Color color = new(1f, 1f, 1f, 1f);

        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Filled
        }

        public enum FillMethod
        {
            Radial360
        }

        public enum Origin360
        {
            Bottom,
            Right,
            Top,
            Left
        }

        public Sprite sprite;
        public bool maskable;
        public Type type;
        public bool preserveAspect;
        public bool fillCenter;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public bool fillClockwise;
        public int fillOrigin;
        public bool useSpriteMesh;
        public float pixelsPerUnitMultiplier = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }
}

namespace UnityEngine
{
    public class Texture : Object { }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        RenderTexture
    }

    public class VideoClip : Object
    {
        public uint width = 1;

        public uint height = 1;

        public ulong frameCount;
    }

    /// <summary>
    /// Plays a clip by advancing one frame per game frame.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public RenderTexture targetTexture;
        public VideoRenderMode renderMode;
        public long frame;
        public bool isPlaying;

        public ulong frameCount => clip?.frameCount ?? 0;

        public void Play() => isPlaying = true;

        private void Update()
        {
            if (isPlaying && (ulong)++frame >= frameCount)
            {
                isPlaying = false;
            }
        }
    }
}

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = string.Empty;

        public TMP_FontAsset font;

        public float fontSize;
    }
}
