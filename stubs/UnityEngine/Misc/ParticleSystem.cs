// Stand-in for UnityEngine's ParticleSystem, its Particle struct and ShapeModule, and the enums
// ParticleSystemShapeType / ParticleSystemSimulationSpace (Unity engine is not available here): nothing is
// simulated or drawn; the system keeps its play state, settings and the particles given to it.
using System;

namespace UnityEngine
{
    public enum ParticleSystemShapeType { Sphere = 0, Cone = 4, Box = 5, Circle = 10, SingleSidedEdge = 12, BoxEdge = 16 }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position, velocity, angularVelocity3D, axisOfRotation, rotation3D;
            public float angularVelocity, rotation, size, remainingLifetime, startLifetime;
            public uint randomSeed;
        }

        public struct ShapeModule
        {
            public ParticleSystemShapeType shapeType;
        }

        Particle[] particles = new Particle[0];
        bool playing, paused;

        public float time;
        public float startSize = 1f;
        public float startRotation;
        public ShapeModule shape = new ShapeModule { shapeType = ParticleSystemShapeType.Cone };

        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public int particleCount => particles.Length;

        public void Play() { playing = true; paused = false; }
        public void Pause() { paused = playing; }
        public void Stop() { playing = paused = false; }
        public void Clear() { particles = new Particle[0]; }

        public int GetParticles(Particle[] dest)
        {
            int n = Math.Min(dest.Length, particles.Length);
            Array.Copy(particles, dest, n);
            return n;
        }

        public void SetParticles(Particle[] src, int size)
        {
            particles = new Particle[Math.Max(0, Math.Min(size, src.Length))];
            Array.Copy(src, particles, particles.Length);
        }
    }
}
