/*
 * Draws a yellow sphere of radius 0.25 at each child in the editor to mark coin positions; it does
 * nothing at runtime.
 */
using UnityEngine;

public class CoinSpawner : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        foreach (Transform child in base.transform)
        {
            Gizmos.DrawSphere(child.position, 0.25f);
        }
    }
}
