using UnityEngine;

/// <summary>
/// Runs in edit mode too, so fading previews in the editor.
/// </summary>
[ExecuteInEditMode]
public class UI3DModel : MonoBehaviour
{
    public CanvasGroup[] canvasGroups;
    public MeshRenderer[] renderers;

    /// <summary>
    /// Multiplies every group alpha into one visibility value; for example 0.5 × 0.5 gives 0.25.
    /// </summary>
    private void LateUpdate()
    {
        if (canvasGroups != null && canvasGroups.Length > 0)
        {
            var finalMultiplier = 1f;
            foreach (var group in canvasGroups)
            {
                if (group != null)
                    finalMultiplier *= group.alpha;
            }

            foreach (var rend in renderers)
            {
                if (rend != null)
                {
                    // The renderer's own copy of its material is faded, so the faded value is not
                    // written into the shared asset.
                    var mat = rend.material;
                    mat.SetFloat("_Visibility", finalMultiplier);
                }
            }
        }
    }
}
