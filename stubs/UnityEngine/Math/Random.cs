// Stand-in for Unity 4.6's Random: Unity's random API over a seedable System.Random.
using System;

namespace UnityEngine;

public sealed class Random
{
    /// <summary>
    /// The fixed seed 0 repeats the same sequence on every run, while Unity seeds its generator
    /// differently at each start unless a seed is set.
    /// </summary>
    static System.Random rnd = new System.Random(0);
    internal static void Seed(int seed) { rnd = new System.Random(seed); }
    public static float value => rnd.Next(16777217) / 16777216f;
    public static float Range(float min, float max) => min + (max - min) * value;
    public static int Range(int min, int max) => min < max ? rnd.Next(min, max) : min - rnd.Next(min - max);
    public static Vector3 onUnitSphere
    {
        get
        {
            float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(1f - z * z);
            return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
        }
    }
    public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(value);
}
