/*
 * Ends the race once, when the player first moves past this object's z position. The line
 * registers itself globally and reports its z to the track generator. The passed flag latches, so
 * later frames and later calls to Pass do nothing.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    public GameObject passEffects;
    public bool passed;

    private void Awake()
    {
        The.finishline = this;
    }

    private void Start()
    {
        The.generateTrack.finishPosition = transform.position.z;
    }

    private void LateUpdate()
    {
        if (passed == true)
            return;
        if (The.gameLogic.gameState != GameState.Gameplay)
            return;
        if (The.player.transform.position.z > transform.position.z)
        {
            Pass();
        }
    }

    private void Pass()
    {
        if (passed)
            return;
        passed = true;
        // Only first place wins; every other position loses, both with a 1.25 delay.
        if (The.player.racePosition == 1)
        {
            The.guiControl.GameOver(GameOverType.WinRace, 1.25f);
        }
        else
        {
            The.guiControl.GameOver(GameOverType.LoseRace, 1.25f);
        }
    }
}
