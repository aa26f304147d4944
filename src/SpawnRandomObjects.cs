/*
 * On Start, deactivates every non-null listed object and then activates one non-null entry picked
 * at random. It gives up after ten draws that all land on null slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnRandomObjects : MonoBehaviour
{
    public List<GameObject> prefabList = new();

    private void Start()
    {
        foreach (var prefab in prefabList)
        {
            if (prefab)
            {
                prefab.SetActive(false);
            }
        }

        for (var i = 0; i < 10; i++)
        {
            // Integer Random.Range excludes max, so indices run from 0 to Count-1.
            var rnd = Random.Range(min: 0, max: prefabList.Count);
            if (prefabList[rnd])
            {
                prefabList[rnd].SetActive(true);
                break;
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
