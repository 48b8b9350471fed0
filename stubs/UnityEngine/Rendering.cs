// Stand-in for the Unity engine's cameras, renderers, materials, textures and particles, which
// cannot be had here: they keep the state the game sets; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main =>
            Engine.objects.Where(g => !g.destroyed && g.tag == "MainCamera" && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Camera>()).FirstOrDefault(c => c.enabled && !c.IsDestroyed);
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureScale = new Vector2(1, 1);
        readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        public Material() { name = "Material"; }
        public void SetTexture(string property, Texture2D texture) => textures[property] = texture;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material own;
        /// <summary>Each renderer has its own material, made on first use.</summary>
        public Material material => own ??= new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// Holds exactly two points, with no positionCount to change, unlike Unity's LineRenderer.
        /// </summary>
        Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5;
    }

    public enum TextureFormat { RGBA32, ARGB32, RGB24, Alpha8 }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        readonly TextureFormat format;
        Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// Only RGBA32 and ARGB32 clamp stored channels to 0..1; RGB24 and Alpha8 keep any value
        /// and all four channels here, unlike Unity, where they are 8-bit and keep fewer channels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Check(x, y, blockWidth, blockHeight);
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return block;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(colors[i]);
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            Check(x, y, blockWidth, blockHeight);
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) pixels[(y + j) * width + x + i] = Store(colors[j * blockWidth + i]);
        }
        /// <summary>
        /// Does nothing here; Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        void Check(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
                throw new ArgumentException("Texture rectangle is out of bounds");
        }
        /// <summary>8-bit formats keep each channel within 0..1.</summary>
        Color Store(Color c) => format == TextureFormat.RGBA32 || format == TextureFormat.ARGB32
            ? new Color(Mathf.Clamp01(c.r), Mathf.Clamp01(c.g), Mathf.Clamp01(c.b), Mathf.Clamp01(c.a)) : c;
    }

    public class ParticleSystem : Component
    {
        public float startLifetime = 5;
        public bool isPlaying { get; private set; }
        internal float emissionRate = 10;
        public void Play() => isPlaying = true;
        /// <summary>A view onto the system: writing through a copy changes the system.</summary>
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public float rate { get => system.emissionRate; set => system.emissionRate = value; }
        }
    }
}
