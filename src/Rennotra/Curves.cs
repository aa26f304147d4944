using UnityEngine;

namespace Rennotra.Math
{
	public static class Curves
	{
		/// <summary>
		/// An ease-in-out curve from 0 at time 0 to 1 at time 1: flat at both ends, fastest in the
		/// middle.
		/// </summary>
		public static AnimationCurve CreateSmoothCurve()
		{
			return AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		}
	}
}
