// Stand-in for the Unity engine, not the engine: sprites, sound sources, the animator and gizmos.
// Nothing is drawn and nothing plays: sources only keep what they were told to play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        Material mat;
        public Material material => mat ??= new Material { name = "Material" };
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    /// <summary>Nothing animates: parameters are taken and dropped.</summary>
    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        AudioClip shot;
        float oneShotEnd = -1f;
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        /// <summary>The clip of the last PlayOneShot while it is heard, until its length has passed.</summary>
        public AudioClip oneShot => Time.time < oneShotEnd ? shot : null;

        public bool isPlaying => playing || oneShot != null;
        public void Play() => playing = clip != null;
        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip shot)
        {
            this.shot = shot;
            oneShotEnd = Time.time + shot.length;
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Prints each shape it is asked to draw.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) => Console.WriteLine($"Gizmo cube {center} size {size} {color}");
        public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine($"Gizmo circle {center} radius {radius:0.##} {color}");
        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine($"Gizmo line {from} to {to} {color}");
    }
}
