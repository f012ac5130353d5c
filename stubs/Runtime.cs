// Stand-in for Unity (UnityEngine): input, screen, cursor, console and the rendering state
// (cameras, renderers, materials, particle systems) that the scripts set. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds input, screen, cursor, application and rendering state as plain values that the host
    /// and the scripts set and read. Input keeps one-frame presses apart from held buttons.
    /// </summary>
    public enum KeyCode { A, D, S, T, W, Y, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, F11 }

    public static class Input
    {
        static readonly HashSet<string> down = new HashSet<string>(), held = new HashSet<string>();
        public static Vector3 mousePosition { get; set; }

        // The host presses a button or key for one frame, or holds it until released.
        public static void Press(string button) => down.Add(button);
        public static void Hold(string button, bool isHeld)
        {
            if (isHeld) held.Add(button); else held.Remove(button);
        }
        internal static void EndFrame() => down.Clear();
        internal static void Reset() { down.Clear(); held.Clear(); mousePosition = default; }

        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetButton(string buttonName) => down.Contains(buttonName) || held.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static bool GetKey(KeyCode key) => GetButton(key.ToString());
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, while Unity reports the actual window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Application
    {
        public static bool HasQuit { get; private set; }
        /// <summary>
        /// Only raises a flag for the host to read, while Unity's Quit closes the player.
        /// </summary>
        public static void Quit() => HasQuit = true;
        internal static void Reset() => HasQuit = false;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.WriteLine(exception);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class AudioListener : Behaviour { }

    public class Canvas : Behaviour { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        bool instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        // As in Unity, reading .material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced) m_Material = new Material { name = m_Material?.name + " (Instance)", color = m_Material?.color ?? Color.white };
                instanced = true;
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        [SerializeField] private bool loop = true;
        [SerializeField] private float rate = 10, radius = 1;
        bool playing;

        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;

        public MainModule main => new MainModule { system = this };
        public EmissionModule emission => new EmissionModule { system = this };
        public ShapeModule shape => new ShapeModule { system = this };

        // The modules write through to their system, as in Unity.
        public struct MainModule
        {
            internal ParticleSystem system;
            public bool loop { get => system.loop; set => system.loop = value; }
        }
        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value.constant; }
        }
        public struct ShapeModule
        {
            internal ParticleSystem system;
            public float radius { get => system.radius; set => system.radius = value; }
        }
        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float value) => new MinMaxCurve { constant = value };
        }
    }
}

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        public float weight = 1;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class DecalProjector : Behaviour
    {
        public Vector3 size = Vector3.one;
    }
}

// Namespaces that the scripts only name in a using.
namespace UnityEngine.InputSystem { internal class Marker { } }
namespace UnityEngine.U2D { internal class Marker { } }
namespace Unity.Collections { internal class Marker { } }
namespace Unity.Netcode.Components { internal class Marker { } }
