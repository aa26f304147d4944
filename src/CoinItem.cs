/*
 * A track coin that pays the player when collected, either on touch or after DistanceCollect pulls
 * it to the player over about 0.2 seconds. It stays listed in The.gameLogic.generatedCoins while
 * it exists.
 */
using System.Collections;
using UnityEngine;

public class CoinItem : Item
{
    private bool collected;

    private Coroutine distanceCollectingCoroutine;

    private int amount = 3;

    public override void Collect()
    {
        this.collected = true;
        Vibration.Impact(ImpactTypes.ImpactHeavy, false);
        // Pays 1 coin instead of 3 at earning level 1.
        if (Var.earningLevel == 1)
        {
            this.amount = 1;
        }
        The.player.AddCoins(this.amount);
        Audio.PlayClip(The.sound.coinCollect, 1f);
        if (this.distanceCollectingCoroutine != null)
        {
            base.StopCoroutine(this.distanceCollectingCoroutine);
        }
        base.Collect();
    }

    private IEnumerator DistanceCollecting()
    {
        float progress = 0f;
        Vector3 startPosition = base.transform.position;
        while (progress < 1f)
        {
            // Progress rises 5 per second, so the flight takes about 0.2 seconds and follows the
            // player's current position each frame.
            progress += Time.deltaTime * 5f;
            base.transform.position = Vector3.Lerp(startPosition, The.player.transform.position, progress);
            yield return null;
        }
        this.Collect();
    }

    public void DistanceCollect()
    {
        // distanceCollecting stops the pull from restarting.
        if (this.distanceCollecting)
        {
            return;
        }
        this.distanceCollecting = true;
        if (this.distanceCollectingCoroutine != null)
        {
            base.StopCoroutine(this.distanceCollectingCoroutine);
        }
        this.distanceCollectingCoroutine = base.StartCoroutine(this.DistanceCollecting());
    }

    private void OnDestroy()
    {
        The.gameLogic.generatedCoins.Remove(this);
        // A coin destroyed while still active and not collected clears allCoinsCollected.
        if (!this.collected && base.gameObject.activeInHierarchy)
        {
            The.gameLogic.allCoinsCollected = false;
            Debug.Log("Coin not collected! Pos: " + base.transform.position);
        }
    }

    private void Start()
    {
        The.gameLogic.generatedCoins.Add(this);
    }
}
