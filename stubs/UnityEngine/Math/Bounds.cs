// Stand-in for Unity 4.6's Bounds: an axis-aligned box (center and extents) with containment, overlap and ray tests.
using System;

namespace UnityEngine;

public struct Bounds
{
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
    public Vector3 center { get; set; }
    public Vector3 extents { get; set; }
    public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
    public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
    public Vector3 max { get => center + extents; set => SetMinMax(min, value); }
    public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
    public bool Contains(Vector3 point)
    {
        Vector3 a = min, b = max;
        return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
    }
    public bool Intersects(Bounds bounds)
    {
        Vector3 a = min, b = max, c = bounds.min, d = bounds.max;
        return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
    }
    public void Encapsulate(Vector3 point)
    {
        Vector3 a = min, b = max;
        SetMinMax(new Vector3(Math.Min(a.x, point.x), Math.Min(a.y, point.y), Math.Min(a.z, point.z)), new Vector3(Math.Max(b.x, point.x), Math.Max(b.y, point.y), Math.Max(b.z, point.z)));
    }
    public void Encapsulate(Bounds bounds) { Encapsulate(bounds.min); Encapsulate(bounds.max); }
    public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);
    public bool IntersectRay(Ray ray, out float distance)
    {
        Vector3 o = ray.origin, d = ray.direction, a = min, b = max;
        float lo = float.NegativeInfinity, hi = float.PositiveInfinity;
        for (int i = 0; i < 3; i++)
        {
            if (Math.Abs(d[i]) < 1E-12f)
            {
                if (o[i] < a[i] || o[i] > b[i]) { distance = 0f; return false; }
                continue;
            }
            float t1 = (a[i] - o[i]) / d[i], t2 = (b[i] - o[i]) / d[i];
            lo = Math.Max(lo, Math.Min(t1, t2));
            hi = Math.Min(hi, Math.Max(t1, t2));
        }
        distance = lo;
        return lo <= hi && hi >= 0f;
    }
    public Vector3 ClosestPoint(Vector3 point)
    {
        Vector3 a = min, b = max;
        return new Vector3(Mathf.Clamp(point.x, a.x, b.x), Mathf.Clamp(point.y, a.y, b.y), Mathf.Clamp(point.z, a.z, b.z));
    }
    public float SqrDistance(Vector3 point) => (ClosestPoint(point) - point).sqrMagnitude;
}
