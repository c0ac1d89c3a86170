// Stand-in for Unity 4.6's Color: RGBA floats, clamped Lerp, grayscale, approximate ==.
namespace UnityEngine;

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; this.a = 1f; }
    public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;
    public static Color black => new Color(0f, 0f, 0f, 1f);
    public static Color blue => new Color(0f, 0f, 1f, 1f);
    public static Color clear => new Color(0f, 0f, 0f, 0f);
    public static Color green => new Color(0f, 1f, 0f, 1f);
    public static Color magenta => new Color(1f, 0f, 1f, 1f);
    public static Color red => new Color(1f, 0f, 0f, 1f);
    public static Color white => new Color(1f, 1f, 1f, 1f);
    public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
    public static Color Lerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
    public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
    public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
    public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
    public static bool operator ==(Color a, Color b)
    {
        Color d = a - b;
        return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 9.99999944E-11f;
    }
    public static bool operator !=(Color a, Color b) => !(a == b);
    public override bool Equals(object o) => o is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
    public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
}
