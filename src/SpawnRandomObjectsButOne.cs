/*
 * On Start, activates every listed object and then deactivates one at a random index, so all but
 * one stay visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnRandomObjectsButOne : MonoBehaviour
{
    public List<GameObject> prefabList = new();

    private void Start()
    {
        foreach (var prefab in prefabList)
        {
            prefab.SetActive(true);
        }

        var rnd = Random.Range(min: 0, max: prefabList.Count);
        prefabList[rnd].SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
