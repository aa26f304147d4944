/*
 * Spawns bot racers one at a time as GenerateRacer is called, up to racerCount. Each bot is
 * dropped onto the water, and the last one is marked as the boss.
 */
using UnityEngine;

public class RacingControl : MonoBehaviour
{
    public GameObject botPrefab;

    public int racerCount;
    public int lastSpawnFormFinish;
    public Transform racerParent;

    [HideInInspector]
    public int racersSpawned = 0;

    private void Awake()
    {
        The.racingControl = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Before the tutorial is finished no bots race.
        if(!Var.tutorialCompleted)
        {
            racerCount = 0;
        }

        // The player starts behind every bot: with 5 racers the starting position is 6.
        The.player.SetPosition(1 + racerCount);
    }

    public void GenerateRacer(Vector3 position)
    {
        if (!Var.tutorialCompleted)
        {
            return;
        }

        if(racersSpawned < racerCount)
        {
            RaycastHit raycastHit;
            // Casts down from 1000 units above; on a water hit the bot sits 1 unit above the
            // surface, otherwise the given height is kept.
            if (Physics.Raycast(position + Vector3.up * 1000, Vector3.down, out raycastHit, 3000, The.gameLogic.waterLayer))
            {
                Vector3 landingPos = raycastHit.point;
                position.y = landingPos.y + 1;
            }

            GameObject boat = Instantiate(botPrefab, position, botPrefab.transform.rotation, racerParent);
            racersSpawned++;

            // Only the final bot, e.g. the 5th of 5, becomes the boss.
            if(racersSpawned == racerCount)
            {
                boat.GetComponent<BotBoat>().isBoss = true;
            }
        }
    }
}
