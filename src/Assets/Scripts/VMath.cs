/*
 * Static helpers for range remapping, line-plane intersection and the nearest point on a box.
 */
using UnityEngine;

public static class VMath
{
	public static float Remap(float inMin, float inMax, float outMin, float outMax, float value, float exponent = 1f, bool clamp = true)
	{
		// Example: in 0..10, out 100..200, value 5, exponent 2 gives t 0.5, then 0.25, so 125.
		float t = (value - inMin) / (inMax - inMin);
		if (clamp)
			t = Mathf.Clamp(t, 0f, 1f);
		return outMin + (outMax - outMin) * Mathf.Pow(t, exponent);
	}

	public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineDir, Vector3 planeNormal, Vector3 planePoint)
	{
		intersection = Vector3.zero;
		float along = Vector3.Dot(lineDir, planeNormal);
		// A line parallel to the plane has no intersection; intersection stays zero.
		if (along == 0f)
			return false;
		// The result may lie behind linePoint, since the factor along lineDir can be negative.
		intersection = linePoint + lineDir * (Vector3.Dot(planePoint - linePoint, planeNormal) / along);
		return true;
	}

	public static Vector3 ClosestPointOnBounds(Transform transform, Vector3 point, out Vector3 normal, out bool inside)
	{
		BoxCollider box = transform.GetComponent<BoxCollider>();
		// Without a BoxCollider the box is a unit cube around the local origin.
		Vector3 center = box ? box.center : Vector3.zero;
		Vector3 size = box ? box.size : Vector3.one;
		Vector3 local = transform.InverseTransformPoint(point) - center;
		Vector3 scale = transform.lossyScale;
		float[] p = { local.x, local.y, local.z }, h = { size.x * 0.5f, size.y * 0.5f, size.z * 0.5f }, s = { scale.x, scale.y, scale.z };
		float[] n = new float[3];
		inside = true;
		for (int i = 0; i < 3; i++)
		{
			// Outside points are clamped per axis onto the box, and the normal points from that
			// surface point to the point.
			if (Mathf.Abs(p[i]) > h[i])
			{
				inside = false;
				p[i] = Mathf.Clamp(p[i], -h[i], h[i]);
			}
		}
		if (inside)
		{
			int face = 0;
			// Inside, the nearest face is chosen by gap times axis scale, so non-uniform scale is
			// measured in world units; ties keep the lower axis, and Mathf.Sign(0) is 1, so a
			// point at the centre goes to the positive face.
			for (int i = 1; i < 3; i++)
				if ((h[i] - Mathf.Abs(p[i])) * Mathf.Abs(s[i]) < (h[face] - Mathf.Abs(p[face])) * Mathf.Abs(s[face]))
					face = i;
			n[face] = Mathf.Sign(p[face]);
			p[face] = n[face] * h[face];
		}
		Vector3 closest = transform.TransformPoint(new Vector3(p[0], p[1], p[2]) + center);
		normal = inside ? transform.TransformDirection(new Vector3(n[0], n[1], n[2])) : (point - closest).normalized;
		return closest;
	}
}
