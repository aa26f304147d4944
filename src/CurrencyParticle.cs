/*
 * A UI coin or gem particle that flies to a target and counts when it arrives. Start stores the
 * position and runs MoveToTargetSequence, which may first pause, then drives targetInterpolation
 * and scale from the two curves. Meanwhile LateUpdate moves the free position with simple physics
 * and blends it toward the target by that interpolation. Kill plays the sound and flashes the
 * counter for the particle's currency when addsScore is set, then destroys the particle. Refresh
 * sets the sprite.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyParticle : MonoBehaviour
{
    public CurrencyType type;

    public Transform target;

    public AnimationCurve targetCurve;

    public AnimationCurve scaleCurve;

    public Image image;

    public Image shadowImage;

    public Canvas canvas;

    internal Vector3 velocity;

    /// <summary>
    /// At 0 the particle stays at its simulated position; at 1 it sits on the target.
    /// </summary>
    internal float targetInterpolation;

    internal bool pauseBeforeMovement = true;

    internal bool addsScore = true;

    internal bool useVelocity = true;

    /// <summary>
    /// Curve progress per second; 1.5 makes the move last about 0.67 seconds.
    /// </summary>
    internal float targetSpeed = 1.5f;

    private Vector3 position;

    private void Kill()
    {
        if (this.addsScore)
        {
            Audio.PlayClip(The.sound.coinCount, 1f);
            Vibration.Impact(ImpactTypes.ImpactHeavy, false);
            switch (this.type)
            {
                case CurrencyType.Primary:
                    {
                        The.guiControl.primaryCurrencyAnimator.SetTrigger("Flash");
                        break;
                    }
                case CurrencyType.Secondary:
                    {
                        The.guiControl.secondaryCurrencyAnimator.SetTrigger("Flash");
                        break;
                    }
            }
        }
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private void LateUpdate()
    {
        if (this.useVelocity)
        {
            // Applies gravity of 10 down and a drift of 3 to the left, then drag that removes 5
            // times the velocity per second.
            this.velocity.y -= 10f * Time.deltaTime;
            this.velocity.x -= 3f * Time.deltaTime;
            this.velocity -= this.velocity * Time.deltaTime * 5f;
            this.position += this.velocity * Time.deltaTime;
        }
        base.transform.position = Vector3.Lerp(this.position, this.target.position, this.targetInterpolation);
        // While the GUI is fading, the coin image fades in the opposite direction.
        if (The.guiControl.fading)
        {
            this.image.color = new Color(1f, 1f, 1f, 1f - The.guiControl.fadeImage.color.a);
        }
        // Sorting order is 5 plus the absolute local z, truncated, so particles with a larger
        // local z draw on top.
        this.canvas.sortingOrder = 5 + (int)Mathf.Abs(base.transform.localPosition.z);
        if (this.shadowImage)
        {
            // The shadow offset grows with local z: at z 100 it is 0.3, moving the shadow 0.09
            // right and 0.3 up, on the parent's z plane.
            float shadowOffset = base.transform.localPosition.z * 0.003f;
            this.shadowImage.transform.position = new Vector3(base.transform.position.x + shadowOffset * 0.3f, base.transform.position.y + shadowOffset, base.transform.parent.position.z);
            this.shadowImage.color = new Color(0f, 0f, 0f, (0.5f - Mathf.Abs(base.transform.localPosition.z) * 0.001f * this.image.color.a) * 0.2f);
        }
    }

    private IEnumerator MoveToTargetSequence()
    {
        if (this.pauseBeforeMovement)
        {
            // Uses real time, so the pause runs even when the time scale is zero; the movement
            // after it uses scaled time.
            yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(0.3f, 0.75f));
        }
        float progress = 0f;
        while (progress < 1f)
        {
            this.targetInterpolation = this.targetCurve.Evaluate(progress);
            base.transform.localScale = Vector3.one * this.scaleCurve.Evaluate(progress);
            progress += Time.deltaTime * this.targetSpeed;
            yield return null;
        }
        // Kill runs after the last curve sample below 1, so the curves are never evaluated at
        // exactly 1.
        this.Kill();
    }

    public void Refresh()
    {
        // Uses the GUI's current coin or gem sprite and copies it to the shadow.
        switch (this.type)
        {
            case CurrencyType.Primary:
                {
                    this.image.sprite = The.guiControl.activeCoinSprite;
                    break;
                }
            case CurrencyType.Secondary:
                {
                    this.image.sprite = The.guiControl.activeGemSprite;
                    break;
                }
        }
        if (this.shadowImage)
        {
            this.shadowImage.sprite = this.image.sprite;
        }
    }

    private void Start()
    {
        this.position = base.transform.position;
        base.StartCoroutine(this.MoveToTargetSequence());
    }
}
