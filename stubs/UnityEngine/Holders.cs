// Stand-in for Unity's rendering, sound, animation, particle and IMGUI types (UnityEngine): plain data holders, nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Only these five names are known here, so Shader.Find returns null for any other name,
        /// whereas Unity finds any shader that is included in the build.
        /// </summary>
        static readonly Dictionary<string, Shader> sShaders = new[] { "Standard", "Sprites/Default", "UI/Default", "Unlit/Texture", "Unlit/Transparent" }
            .ToDictionary(n => n, n => new Shader { name = n });
        public static Shader Find(string name) { return sShaders.TryGetValue(name, out var s) ? s : null; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public int renderQueue = -1;
        readonly Dictionary<string, int> mInts = new Dictionary<string, int>();
        readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
        readonly HashSet<string> mKeywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            renderQueue = source.renderQueue;
            mInts = new Dictionary<string, int>(source.mInts);
            mTextures = new Dictionary<string, Texture>(source.mTextures);
            mKeywords = new HashSet<string>(source.mKeywords);
        }
        public void SetInt(string property, int value) { mInts[property] = value; }
        public int GetInt(string property) { return mInts.TryGetValue(property, out var v) ? v : 0; }
        public void SetTexture(string property, Texture value) { mTextures[property] = value; }
        public Texture GetTexture(string property) { return mTextures.TryGetValue(property, out var t) ? t : null; }
        public void EnableKeyword(string keyword) { mKeywords.Add(keyword); }
        public void DisableKeyword(string keyword) { mKeywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return mKeywords.Contains(keyword); }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        internal byte[] mData;
        internal static int BytesPerPixel(TextureFormat f) { return f == TextureFormat.Alpha8 ? 1 : f == TextureFormat.RGB24 ? 3 : 4; }

        /// Copies pixel by pixel into another layout; channels that do not fit are dropped, missing ones are 255.
        internal static byte[] Convert(byte[] src, int srcBpp, int dstBpp, int pixels)
        {
            var dst = new byte[pixels * dstBpp];
            for (int p = 0; p < pixels; p++)
                for (int c = 0; c < dstBpp; c++)
                    dst[p * dstBpp + c] = c < srcBpp && p * srcBpp + c < src.Length ? src[p * srcBpp + c] : (byte)255;
            return dst;
        }
    }

    /// Raw bytes are kept in the texture's format; Apply(_, true) makes it unreadable, as on a GPU upload.
    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        public bool isReadable { get; private set; } = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain and linear arguments are ignored, so no mip levels are stored. With
        /// mipChain true, Unity also keeps the mip levels, so its raw data is longer than width *
        /// height * bytes per pixel.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear = false)
        {
            Resize(width, height, textureFormat, mipChain);
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            mData = new byte[width * height * BytesPerPixel(format)];
            return true;
        }

        public void SetPixel(int x, int y, Color color)
        {
            int bpp = BytesPerPixel(format), at = (y * width + x) * bpp;
            var channels = new[] { color.r, color.g, color.b, color.a };
            for (int c = 0; c < bpp; c++) mData[at + c] = (byte)Mathf.RoundToInt(Mathf.Clamp01(channels[bpp == 1 ? 3 : c]) * 255);
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < mData.Length) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            Array.Copy(data, mData, mData.Length);
        }

        public byte[] GetRawTextureData()
        {
            if (!isReadable) throw new UnityException("Texture '" + name + "' is not readable.");
            return (byte[])mData.Clone();
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            // The source rect and the destX and destY offsets are ignored: the whole active render
            // texture replaces this texture's data. Unity copies only the rect, to the given
            // position, and reads from the screen when no render texture is active, whereas this
            // stub then does nothing.
            if (rt != null) mData = Convert(rt.mData, 4, BytesPerPixel(format), width * height);
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) isReadable = false; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture { width = width, height = height, mData = new byte[width * height * 4] };
        }
        public static void ReleaseTemporary(RenderTexture temp) { Destroy(temp); }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            int bpp = source is Texture2D t ? BytesPerPixelOf(t) : 4;
            // There is no scaling, only a pixel-by-pixel copy in memory order, so a source of a
            // different size is not resampled to fit as it is in Unity.
            dest.mData = Texture.Convert(source.mData, bpp, 4, dest.width * dest.height);
        }
        static int BytesPerPixelOf(Texture2D t) { return Texture.BytesPerPixel(t.format); }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Rect textureRect { get { return rect; } }
    }

    public class AssetBundle : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material[] sharedMaterials = new Material[0];
        bool mInstanced;

        public Material sharedMaterial { get { return sharedMaterials.FirstOrDefault(); } set { sharedMaterials = new[] { value }; } }

        /// Reading materials gives this renderer its own copies, as in Unity.
        public Material[] materials
        {
            get
            {
                if (!mInstanced)
                {
                    sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
                    mInstanced = true;
                }
                return sharedMaterials;
            }
        }
        public Material material { get { return materials.FirstOrDefault(); } set { sharedMaterials = new[] { value }; mInstanced = true; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public int positionCount;
        Vector3[] mPositions = new Vector3[0];
        public void SetPositions(Vector3[] positions) { mPositions = (Vector3[])positions.Clone(); }
    }

    public class TrailRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public void Play() { }
        public void PlayOneShot(AudioClip oneShot) { }
    }

    public struct AnimatorStateInfo
    {
        internal string mName;
        public bool IsName(string name) { return mName == name; }
    }

    /// Records the state it was last told to play.
    public class Animator : Behaviour
    {
        string mState;
        /// <summary>
        /// The state counts as current at once here, while in Unity it only shows in
        /// GetCurrentAnimatorStateInfo after the next update. The layerIndex argument is ignored.
        /// </summary>
        public void Play(string stateName) { mState = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { mName = mState }; }
    }

    /// Plays for main.duration seconds from its creation or from Play.
    public class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient { color = c }; }
        }

        public struct MainModule
        {
            readonly ParticleSystem mSystem;
            internal MainModule(ParticleSystem system) { mSystem = system; }
            public MinMaxGradient startColor { get { return mSystem.mStartColor; } set { mSystem.mStartColor = value; } }
            public float duration { get { return mSystem.mDuration; } set { mSystem.mDuration = value; } }
        }

        MinMaxGradient mStartColor = Color.white;
        internal float mDuration = 1f;
        float mStartTime = Time.time;
        bool mStopped;

        public MainModule main { get { return new MainModule(this); } }
        /// <summary>
        /// Playback always ends after one duration, with no looping. In Unity, main.loop is true by
        /// default, so the system keeps playing.
        /// </summary>
        public bool isPlaying { get { return !mStopped && Time.time < mStartTime + mDuration; } }
        public int particleCount { get { return isPlaying ? 1 : 0; } }
        public void Play() { mStartTime = Time.time; mStopped = false; }
        public void Stop() { mStopped = true; }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUILayout
    {
        public static void BeginVertical(GUIStyle style) { }
        public static void Label(string text, GUIStyle style) { }
        public static void EndVertical() { }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
