using UnityEngine;

public class CoinSpawner : MonoBehaviour
{
    public CoinSpawner()
    {
    }

    /// <summary>
    /// Draws each child spawn point in the editor.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        foreach (Transform current in base.transform)
        {
            Gizmos.DrawSphere(current.position, 0.25f);
        }
    }
}
