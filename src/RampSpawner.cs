/*
 * A placeholder that, on Awake, replaces itself with the track generator's small or big ramp
 * prefab. The ramp copies its position, rotation, scale and parent, and its push is multiplied by
 * power.
 */
using UnityEngine;

public class RampSpawner : MonoBehaviour
{
    public enum Type { Small, Big, Long }

    public Type type;
    public float power = 1;

    private void Awake()
    {
        JumpRamp spawnee = null;
        switch(type)
        {
            case Type.Small:
                spawnee = The.generateTrack.smallRampPrefab;
                break;
            case Type.Big:
                spawnee = The.generateTrack.bigRampPrefab;
                break;
            // Long has no prefab, so this type only destroys the placeholder.
            case Type.Long:
                break;
        }

        if(spawnee != null)
        {
            JumpRamp ramp = Instantiate(spawnee, transform.position, transform.rotation);
            ramp.pushMultiplier *= power;
            // The ramp is deactivated while it is scaled and reparented, then enabled again.
            ramp.gameObject.SetActive(false);

            ramp.transform.localScale = transform.localScale;
            ramp.transform.SetParent(transform.parent);
            ramp.gameObject.SetActive(true);
        }

        Destroy(gameObject);
    }
}
