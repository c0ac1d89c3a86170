// Stand-in for the community SimplexNoiseGenerator script: own 3D simplex noise, permutation shuffled from a hash of the seed string.
using System;

public class SimplexNoiseGenerator
{
    static readonly int[] grad = { 1, 1, 0, -1, 1, 0, 1, -1, 0, -1, -1, 0, 1, 0, 1, -1, 0, 1, 1, 0, -1, -1, 0, -1, 0, 1, 1, 0, -1, 1, 0, 1, -1, 0, -1, -1 };
    readonly int[] perm = new int[512];

    public SimplexNoiseGenerator() : this(UnityEngine.Random.Range(0, int.MaxValue).ToString()) { }

    public SimplexNoiseGenerator(string seed)
    {
        uint h = 2166136261;
        foreach (char c in seed) h = (h ^ c) * 16777619;
        h |= 1;
        for (int i = 0; i < 256; i++) perm[i] = i;
        for (int i = 255; i > 0; i--)
        {
            h ^= h << 13; h ^= h >> 17; h ^= h << 5;
            int j = (int)(h % (uint)(i + 1)), t = perm[i];
            perm[i] = perm[j]; perm[j] = t;
        }
        Array.Copy(perm, 0, perm, 256, 256);
    }

    public float coherentNoise(float x, float y, float z, int octaves, int multiplier, float amplitude, float lacunarity, float persistence)
    {
        float f = 1f / multiplier, v = 0;
        for (int o = 0; o < octaves; o++)
        {
            v += amplitude * Noise(x * f, y * f, z * f);
            f *= lacunarity;
            amplitude *= persistence;
        }
        return v;
    }

    float Noise(float x, float y, float z)
    {
        const float G = 1f / 6f;
        float s = (x + y + z) / 3f;
        int i = (int)Math.Floor(x + s), j = (int)Math.Floor(y + s), k = (int)Math.Floor(z + s);
        float t = (i + j + k) * G, x0 = x - i + t, y0 = y - j + t, z0 = z - k + t;
        int rx = (x0 >= y0 ? 1 : 0) + (x0 >= z0 ? 1 : 0), ry = (y0 > x0 ? 1 : 0) + (y0 >= z0 ? 1 : 0), rz = (z0 > x0 ? 1 : 0) + (z0 > y0 ? 1 : 0);
        int i1 = rx / 2, j1 = ry / 2, k1 = rz / 2, i2 = rx > 0 ? 1 : 0, j2 = ry > 0 ? 1 : 0, k2 = rz > 0 ? 1 : 0;
        return 32f * (Corner(i, j, k, x0, y0, z0)
            + Corner(i + i1, j + j1, k + k1, x0 - i1 + G, y0 - j1 + G, z0 - k1 + G)
            + Corner(i + i2, j + j2, k + k2, x0 - i2 + 2 * G, y0 - j2 + 2 * G, z0 - k2 + 2 * G)
            + Corner(i + 1, j + 1, k + 1, x0 - 1 + 3 * G, y0 - 1 + 3 * G, z0 - 1 + 3 * G));
    }

    float Corner(int i, int j, int k, float x, float y, float z)
    {
        float t = 0.6f - x * x - y * y - z * z;
        if (t <= 0) return 0;
        int g = perm[(i & 255) + perm[(j & 255) + perm[k & 255]]] % 12 * 3;
        t *= t;
        return t * t * (grad[g] * x + grad[g + 1] * y + grad[g + 2] * z);
    }
}
