// Stand-in for the Unity engine (not Unity's code): animation, sound, 2D bodies and colliders,
// sprites and particles. Nothing is drawn, heard or simulated: their state is kept for the host to print.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public string state;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        /// <summary>
        /// Only records the state name, and parameters set above never change it, whereas Unity's
        /// Animator moves between states through its transitions as parameters change.
        /// </summary>
        public void Play(string stateName) => state = stateName;
        public override string Describe() => string.Join(" ", ints.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value)
            .Concat(bools.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value)).Append(state == null ? null : "state=" + state).Where(s => s != null));
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        bool playing, paused;
        public bool isPlaying => playing && !paused;
        public void Play() { if (enabled) { playing = true; paused = false; } }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() => paused = false;
        public override string Describe() => $"clip={clip?.name} volume={volume:0.##} {(isPlaying ? "playing" : paused ? "paused" : "stopped")}{(enabled ? "" : " disabled")}";
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public override string Describe() => $"sprite={sprite?.name}{(enabled ? "" : " hidden")}";
    }

    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// Starts with rotation frozen here, whereas Unity's Rigidbody2D starts with no
        /// constraints.
        /// </summary>
        public RigidbodyConstraints2D constraints = RigidbodyConstraints2D.FreezeRotation;
        public override string Describe() => $"velocity={velocity} {constraints}";
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        // The collider inside this trigger (the host's player), kept from the host's enter to its exit.
        [System.NonSerialized] internal Collider2D inside;
        public override string Describe() => (isTrigger ? "trigger" : "solid") + (enabled ? "" : " off");
    }
    public class CircleCollider2D : Collider2D { }
    public class BoxCollider2D : Collider2D { }

    public class Collision2D
    {
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Collision2D(Collider2D collider) { this.collider = collider; }
    }

    public class Canvas : Behaviour { }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        bool playing;
        float simulated;
        bool emitting = true;
        MinMaxCurve size = new MinMaxCurve(1f), speed = new MinMaxCurve(5f);
        int particles;

        public bool isPlaying => playing;
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            playing = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) particles = 0;
        }
        // Counts the particles emitted over t seconds at a rate of 10 a second while emitting.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            if (restart) { simulated = 0f; particles = 0; }
            simulated += t;
            if (emitting) particles = (int)(simulated * 10f);
        }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public override string Describe() => $"{(playing ? "playing" : "stopped")} emission={emitting} startSize={size} startSpeed={speed} particles={particles}";

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public override string ToString() => constantMin == constantMax ? $"{constantMin:0.##}" : $"{constantMin:0.##}-{constantMax:0.##}";
        }
        // Writes through to its system, as Unity's modules do.
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem s) { system = s; }
            public MinMaxCurve startSize { get => system.size; set => system.size = value; }
            public MinMaxCurve startSpeed { get => system.speed; set => system.speed = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem s) { system = s; }
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }
}
