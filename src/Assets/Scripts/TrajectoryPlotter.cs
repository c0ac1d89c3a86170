/*
 * Each render, predicts the target rigidbody's ballistic path under gravity and draws it as red GL
 * lines. PlotTrajectory samples the path into a 100-point buffer and stops at the time limit, at
 * the buffer's end, or at the first segment that hits a collider. OnRenderObject then draws the
 * recorded segments with a shared alpha-blended material.
 */
using UnityEngine;

public class TrajectoryPlotter : MonoBehaviour {

    public Transform target;
    static Material lineMaterial;
    int _trajectoryLength;
    Vector3[] _trajectoryPlot;
	
	// -----------------------------------
    static void CreateLineMaterial()
    {
        // The material is built once and shared by every instance through the static field.
        if (!lineMaterial)
        {
			Shader legacyShader = Shader.Find("Hidden/Internal-Colored");
			Debug.Log(legacyShader);
            lineMaterial = new Material(legacyShader);
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            // set alpha blending
            lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            // turn off backface culling
            lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
            // disable zwrite
            lineMaterial.SetInt("_ZWrite", 0);
        }
    }
    public Vector3 PlotTrajectoryAtTime(Vector3 start, Vector3 startVelocity, float time)
    {
        // Uses p = p0 + v·t + ½·g·t².
        return start + startVelocity * time + Physics.gravity * time * time * 0.5f;
    }
    public void PlotTrajectory(Vector3 start, Vector3 startVelocity, float timestep, float maxTime)
    {
        Vector3 prev = start;
        _trajectoryPlot[0] = start;

        // The hitting segment's endpoint is kept, so the line reaches into the obstacle.
        // _trajectoryLength ends as the index of the last stored point.
        for (int i = 1; ; i++)
        {
            float t = timestep * i;
            if (t > maxTime || i >= _trajectoryPlot.Length) break;

            Vector3 pos = PlotTrajectoryAtTime(start, startVelocity, t);

            _trajectoryPlot[i] = pos;
            _trajectoryLength = i;
            if (Physics.Linecast(prev, pos)) break;

            prev = pos;
        }
    }
    void Awake(){
        _trajectoryPlot = new Vector3[100];
        // -1 makes the draw loop run zero times until a plot exists.
        _trajectoryLength = -1;
    }
    void OnRenderObject()
    {
        // Steps of 0.01666 s are about one 60 Hz frame. The 100-point buffer caps the path at 99
        // steps, about 1.65 s, well short of the 5 s limit.
        PlotTrajectory(target.position, target.rigidbody.velocity, 0.01666f, 5f);
        CreateLineMaterial();
        // apply the line material
        lineMaterial.SetPass(0);

        GL.PushMatrix();

        // draw lines
        GL.Begin(GL.LINES);
        GL.Color(new Color(1f, 0f, 0f, 1f));
        // Points i and i+1 form a segment, so the count drawn equals _trajectoryLength.
        for (int i = 0; i < _trajectoryLength; i++){
            GL.Vertex3(_trajectoryPlot[i].x, _trajectoryPlot[i].y, _trajectoryPlot[i].z);
            GL.Vertex3(_trajectoryPlot[i + 1].x, _trajectoryPlot[i + 1].y, _trajectoryPlot[i + 1].z);
        }
        GL.End();
        GL.PopMatrix();
    }
}
