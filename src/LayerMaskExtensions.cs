using UnityEngine;

public static class LayerMaskExtensions
{
	/// <summary>
	/// True when the layer is in the mask: each layer is one bit of the mask's value, e.g. layer 4
	/// is 1 &lt;&lt; 4 = 16.
	/// </summary>
	public static bool Contains(this LayerMask mask, int layer)
	{
		return (mask.value & (1 << layer)) != 0;
	}
}
