/*
 * Sets the global shader curvature on Awake: the set value during play, and zero in the editor,
 * where the scene stays flat.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CurvedWorld : MonoBehaviour
{
    public float curvature = 0.0003f;

    private void Awake()
    {
        if (Application.isPlaying)
        {
            Shader.SetGlobalFloat("_WorldCurvature", this.curvature);
            return;
        }
        Shader.SetGlobalFloat("_WorldCurvature", 0f);
    }
}
