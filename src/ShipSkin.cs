/*
 * Defines one selectable boat: its shop price, size, optional challenge, real-money purchase ids,
 * graphics anchors and a list of BoatPower entries that each change one gameplay value. Each frame
 * LateUpdate spins the fan transforms at a speed that AddFanSpeed raises and that otherwise decays
 * back to minFanSpeed. SwitchDetailMode swaps between the high and low detail graphics. In the
 * editor, OnValidate keeps each power's Name in step with its GetDescription text.
 * BoatPower.ModifyValue applies a power's value to a number using the power's modifier.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipSkin : MonoBehaviour
{
    public int price = 100;
    public enum size { small, regular, large, huge }
    public size shipSize = size.regular;
    public float uiScale = 1.0f;
    public bool isSecret = false;
    public bool canTry = false;

    /// <summary>
    /// Starts as Undefined, so the first SwitchDetailMode call to High or Low is never skipped by
    /// the same-mode check.
    /// </summary>
    internal DetailMode detailMode = DetailMode.Undefined;

    public bool buyForRealCurrency;

    public string iosPurchaseString;
    public string androidPurchaseString;

    /// <summary>
    /// This field is static, so every ship shares one slowdown value. GetSkinSpeed returns it until
    /// the tutorial is completed.
    /// </summary>
    public static float tutorialSlowdown = -1.5f;

    public bool tryShip = false;

    [Range(0.0f, 3.0f)]
    public float bobFactor = 1.0f;
    public float minFanSpeed = 50;
    public float maxFanSpeed = 600;
    public bool clockwiseFanRotation = true;

    public string shipTitle;
    public string shipDescription;

    [Header("Challenge")]
    public ChallengeType challengeType;
    public double challengeValue;

    [Header("Graphics")]

    public Transform front;
    public Transform back;
    public Transform graphicsCenter;
    public Transform frontLeft;
    public Transform frontRight;
    public float yOffset;
    public ParticleSystem[] localParticles;
    public Transform highDetailGraphics;
    public Transform lowDetailGraphics;

    public Vector3 uiOffset;

    public Texture activeTexture, disabledTexture;

    public ParticleSystem[] boostParticles;
    public ParticleSystem[] specialBoostParticles;

    [Header("Sound")]

    public AudioClip startBoostSound;
    public AudioClip[] boostSounds;

    [Header("Animation")]

    public Animator animator;
    public Transform[] fans;
    public enum AxisType { X, Y, Z }
    public AxisType fanAxis;
    float fanSpeed;
    float fanRot;

    [Header("Physics")]

    public GameObject colliderHolder;

    [Header("Boat powers")]
    [Reorderable]
    public List<BoatPower> powers = new List<BoatPower>();

    /// <summary>
    /// Searches the list in order and returns the first entry of the requested type, so later
    /// duplicates are ignored. Returns null when nothing matches or the list is empty.
    /// </summary>
    public BoatPower GetSpecificPower(BoatPower.Type targetPower)
    {
        foreach (BoatPower power in powers)
        {
            if (power.type == targetPower)
            {
                return power;
            }
        }
        return null;
    }

    void LateUpdate()
    {
        if (fans.Length == 0)
            return;

        // The angle advances with this frame's speed before the clamp and decay below. After a
        // large AddFanSpeed, one frame can therefore spin faster than maxFanSpeed.
        fanRot += fanSpeed * Time.deltaTime;

        if (fanSpeed > maxFanSpeed)
            fanSpeed = maxFanSpeed;

        // While above the minimum, the speed decays by 500 degrees per second and then snaps to
        // the minimum. For example, at 600 with deltaTime 0.1 it drops to 550; at 60 with
        // minFanSpeed 50 it falls to 10, and the next frame sets it to 50.
        if (fanSpeed > minFanSpeed)
            fanSpeed -= Time.deltaTime * 500f;
        else
            fanSpeed = minFanSpeed;

        float sign = -1;
        if (clockwiseFanRotation)
            sign = 1;

        foreach (Transform fan in fans)
        {
            switch (fanAxis)
            {
                case AxisType.X:
                    fan.transform.localRotation = Quaternion.Euler(fanRot * sign, 0, 0);
                    break;
                case AxisType.Y:
                    fan.transform.localRotation = Quaternion.Euler(0, fanRot * sign, 0);
                    break;
                case AxisType.Z:
                    fan.transform.localRotation = Quaternion.Euler(0, 0, fanRot * sign);
                    break;
            }
        }
    }

    void OnValidate()
    {
        // Runs only outside play mode, where GetDescription also appends the coin magnet range.
        if (!Application.isPlaying)
        {
            foreach (BoatPower power in powers)
            {
                power.Name = power.GetDescription();
            }
        }
    }

    public float GetBackParticleSize()
    {
        switch (shipSize)
        {
            case size.small:
                return 0.075f;
            case size.regular:
                return 0.1f;
            case size.large:
                return 0.15f;
            case size.huge:
                return 0.2f;
        }

        // This return covers enum values outside the four named sizes and gives the same size as
        // regular.
        return 0.1f;
    }

    public enum statLevel { veryBad, bad, normal, good, veryGood }

    float GetSkinSpeed(statLevel level)
    {
        // Returns 0 once the tutorial is completed and tutorialSlowdown until then, whatever level
        // is passed.
        if (Var.tutorialCompleted)
            return 0;

        return tutorialSlowdown;
    }

    float GetSkinHandling(statLevel level)
    {
        return 0;
    }

    float GetSkinFlipSpeed(statLevel level)
    {
        return 7;
    }
    public void SwitchDetailMode(DetailMode targetMode)
    {
        // Returns early when either graphics root is unassigned or the target mode is already set.
        // Both roots are hidden first, so a target other than High or Low leaves neither visible.
        if (!highDetailGraphics || !lowDetailGraphics || detailMode == targetMode)
            return;
        detailMode = targetMode;
        lowDetailGraphics.gameObject.SetActive(false);
        highDetailGraphics.gameObject.SetActive(false);
        switch (targetMode)
        {
            case DetailMode.High:
                highDetailGraphics.gameObject.SetActive(true);
                break;
            case DetailMode.Low:
                lowDetailGraphics.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Adds acceleration scaled by deltaTime, so calling it every frame accelerates the fans by
    /// 1000 degrees per second squared against the 500 decay in LateUpdate. LateUpdate then caps
    /// the result at maxFanSpeed.
    /// </summary>
    public void AddFanSpeed(float acceleration = 1000)
    {
        fanSpeed += acceleration * Time.deltaTime;
    }

    /// <summary>
    /// Entries of type None do not count, so an empty list, or one holding only None entries, gives
    /// false.
    /// </summary>
    public bool HasPowers()
    {
        foreach (BoatPower power in powers)
        {
            if (power.type != BoatPower.Type.None)
                return true;
        }
        return false;
    }

    void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor; this fills
        // animator from the same GameObject.
        animator = GetComponent<Animator>();
    }

    void OnDrawGizmosSelected()
    {
        foreach (BoatPower power in powers)
        {
            if (power.type == BoatPower.Type.CoinMagnet)
            {
                Gizmos.color = Color.yellow;
                // Uses the power's value as the radius, matching the range shown in the edit-time
                // description.
                Gizmos.DrawWireSphere(transform.position, power.value);
            }
        }
    }
}

[System.Serializable]
public class BoatPower
{
    [HideInInspector]
    public string Name;
    public enum Type { None, Coins, SpinSpeed, Boost, CoinMagnet, Unsinkable, LuckyFind, HeadStart, AirGlide, EMP }
    public Type type;

    public enum ValueModifier { Multiply, Add, Divide, Set }
    public ValueModifier valueModifier;

    public float value = 1;

    /// <summary>
    /// Named types get fixed text, except that Boost gets it only while playing and so uses the
    /// generic text in the editor. Types with no case here (Coins, SpinSpeed, AirGlide, EMP) also
    /// use the generic text built from the modifier; for example, Multiply with Coins and 2 gives
    /// "Multiply Coins with 2".
    /// </summary>
    public string GetDescription()
    {
        string itemDesc = string.Empty;
        bool found = false;
        switch (type)
        {
            case Type.None:
                found = true;
                itemDesc = "不明确的能力";
                break;
            case Type.Boost:
                if (Application.isPlaying)
                {
                    found = true;
                    itemDesc = "翻转提升";
                }
                break;
            case Type.CoinMagnet:
                found = true;
                if (Application.isPlaying)
                {
                    itemDesc = "硬币磁铁";
                }
                else
                {
                    itemDesc = "硬币磁铁" + "\n" + "范围: " + value;
                }
                break;
            case Type.Unsinkable:
                found = true;
                itemDesc = "无限复活";
                break;
            case Type.LuckyFind:
                found = true;
                itemDesc = "更多幸运";
                break;
            case Type.HeadStart:
                found = true;
                itemDesc = "起步加速";
                break;
        }

        if (!found)
        {
            switch (valueModifier)
            {
                case ValueModifier.Multiply:
                    itemDesc = "Multiply " + type + " with " + value;
                    break;
                case ValueModifier.Add:
                    itemDesc = "Add " + value + " " + type;
                    break;
                case ValueModifier.Divide:
                    itemDesc = "Divide " + type + " by " + value;
                    break;
                case ValueModifier.Set:
                    itemDesc = "Set " + type + " to " + value;
                    break;
            }
        }

        return itemDesc;
    }

    /// <summary>
    /// Returns val changed by value: with val 10 and value 2, Multiply gives 20, Add 12, Divide 5
    /// and Set 2. Dividing by a value of 0 follows float rules and gives infinity or NaN.
    /// </summary>
    public float ModifyValue(float val)
    {
        switch (valueModifier)
        {
            case ValueModifier.Multiply:
                val *= value;
                break;
            case ValueModifier.Add:
                val += value;
                break;
            case ValueModifier.Divide:
                val /= value;
                break;
            case ValueModifier.Set:
                val = value;
                break;
        }

        return val;
    }
}
