namespace Rennotra.Math
{
	public static class Rand
	{
		/// <summary>
		/// True with the given chance, from 0 (never) to 1 (always); 0.5 is a coin toss.
		/// </summary>
		public static bool Bool(float chance = 0.5f)
		{
			return UnityEngine.Random.value < chance;
		}
	}
}
