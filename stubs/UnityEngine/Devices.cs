// Stand-in of the Unity engine: plain stand-ins of what is a device here (input, screen, quality,
// camera, renderers and materials, render textures, audio, vibration). Input.SetAxis and
// Input.PressKey are the host's keyboard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only a few keys, numbered in order from 0; Unity's KeyCode has many more keys with other
    /// values.
    /// </summary>
    public enum KeyCode { None, Space, Return, Escape, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Host: an axis value that holds until set again.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>Host: a key pressed down for the next frame.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);

        internal static void EndFrame() => down.Clear();

        /// <summary>
        /// An axis never set reads 0 and values change at once; Unity throws for an axis not set up
        /// in its input settings and smooths keyboard axes.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool anyKeyDown => down.Count > 0;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class QualitySettings
    {
        public static string[] names = { "Low", "Medium", "High" };
        private static int level = 2;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }

    public static class Handheld
    {
        /// <summary>No device here to shake.</summary>
        public static void Vibrate() { }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class RenderTexture : Texture
    {
        public bool released { get; private set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() => released = true;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.black;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var o) ? o : new Vector2(0, 0);
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        private Material instance;

        /// <summary>This renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get => instance ??= sharedMaterial == null ? new Material() : new Material(sharedMaterial);
            set => instance = value;
        }

        internal override void OnCloned() => instance = null;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public RenderTexture targetTexture;

        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        /// <summary>The one-shot clips played, last one last.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        /// <summary>
        /// Nothing is played, so isPlaying changes only through these calls and never drops when a
        /// clip would end.
        /// </summary>
        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void UnPause() { if (isPaused) { isPlaying = true; isPaused = false; } }
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }
}
