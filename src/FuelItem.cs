using UnityEngine;

/// <summary> Script for Fuel items handling. Inherits Item.cs </summary>
public class FuelItem : Item
{
    public float amount = 0;

    /// <summary>
    /// Adds nothing to the base collect; amount is not read here.
    /// </summary>
    public override void Collect()
    {
        base.Collect();
    }
}
