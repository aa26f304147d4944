/*
 * Moves the effect's world target to the player every physics step, so WorldToCanvasRect places it
 * on the canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinAddEffect : GameEffect
{
    public Animator anim;

    public WorldToCanvasRect worldToCanvasRect;

    public Text text;

    public void FixedUpdate()
    {
        this.worldToCanvasRect.vectorTarget = The.player.transform.position;
    }
}
