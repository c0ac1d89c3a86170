// Stand-in for Unity 4.6's ParticleSystem (emission over time, particles ageing) and Animator (plain state), the uGUI CanvasRenderer (alpha) and Graphic/Image/Text, and a copy-on-write property bag they share with Material.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Bag
    {
        internal static Dictionary<string, object> With(Dictionary<string, object> d, string key, object value)
        {
            Dictionary<string, object> c = new Dictionary<string, object>(d);
            c[key] = value;
            return c;
        }
        internal static T Get<T>(Dictionary<string, object> d, string key)
        {
            object o;
            return d.TryGetValue(key, out o) && o is T ? (T)o : default(T);
        }
    }

    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            internal float life;
        }

        Particle[] parts = new Particle[0];
        bool playing = true;
        float due;
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 5f;
        public int maxParticles { get; set; } = 1000;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Clear() { parts = new Particle[0]; }

        public void Emit(int count)
        {
            Particle[] a = new Particle[parts.Length + Math.Max(0, Math.Min(count, maxParticles - parts.Length))];
            Array.Copy(parts, a, parts.Length);
            // Every particle starts at the transform's position and heads straight along its
            // forward axis, whereas Unity spreads particles by the shape module.
            for (int i = parts.Length; i < a.Length; i++) a[i] = new Particle { position = transform.position, velocity = transform.forward * startSpeed, life = startLifetime };
            parts = a;
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(parts.Length, particles.Length);
            Array.Copy(parts, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            Particle[] a = new Particle[Math.Max(0, Math.Min(Math.Min(size, particles.Length), maxParticles))];
            Array.Copy(particles, a, a.Length);
            parts = a;
        }

        // Each frame after Update: the particles move and age, die at their lifetime, and a playing system emits at its rate.
        internal static void SimulateAll(float dt)
        {
            foreach (ParticleSystem ps in Engine.Components<ParticleSystem>())
            {
                List<Particle> alive = new List<Particle>();
                foreach (Particle p in ps.parts)
                    if (p.life > dt) alive.Add(new Particle { position = p.position + p.velocity * dt, velocity = p.velocity, life = p.life - dt });
                ps.parts = alive.ToArray();
                ps.due = ps.playing && ps.enableEmission ? ps.due + ps.emissionRate * dt : 0f;
                int n = (int)ps.due;
                ps.due -= n;
                ps.Emit(n);
            }
        }
    }

    public sealed class CanvasRenderer : Component { internal float alpha = 1f; public float GetAlpha() { return alpha; } }

    public sealed class Animator : Behaviour
    {
        Dictionary<string, object> ps = new Dictionary<string, object>();
        internal bool playback;
        /// <summary>
        /// Triggers are only stored and never consumed, and any name is accepted, whereas Unity
        /// resets a trigger when a transition uses it and warns about names the controller lacks.
        /// </summary>
        public void SetTrigger(string name) { ps = Bag.With(ps, name, true); }
        public void SetBool(string name, bool value) { ps = Bag.With(ps, name, value); }
        public void SetInteger(string name, int value) { ps = Bag.With(ps, name, value); }
        public int GetInteger(string name) { return Bag.Get<int>(ps, name); }
        public void StartPlayback() { playback = true; }
        public void StopPlayback() { playback = false; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
        /// <summary>
        /// The alpha is set at once and the duration and ignoreTimeScale are ignored, whereas Unity
        /// fades over the duration.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.alpha = alpha; } // the renderer's alpha, not color
    }

    public abstract class MaskableGraphic : Graphic { }
    public class Image : MaskableGraphic { }
    public class Text : MaskableGraphic { public virtual string text { get; set; } = ""; }
}
