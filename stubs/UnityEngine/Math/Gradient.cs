// Stand-in for Unity 4.6's Gradient: colour keys evaluated piecewise-linearly (Unity's default: white to white).
namespace UnityEngine;

public class Gradient
{
    internal float[] times = { 0f, 1f };
    internal Color[] colors = { Color.white, Color.white };
    public Color Evaluate(float time)
    {
        if (time <= times[0]) return colors[0];
        for (int i = 1; i < times.Length; i++)
            if (time <= times[i]) return Color.Lerp(colors[i - 1], colors[i], (time - times[i - 1]) / (times[i] - times[i - 1]));
        return colors[colors.Length - 1];
    }
}
