using UnityEngine;

namespace Rennotra
{
	/// <summary>
	/// The on-screen debug console. It sits on the console's panel, so isEnabled is true while the
	/// panel is shown; touches then go to the console, not to the game.
	/// </summary>
	public class Console : MonoBehaviour
	{
		public static bool isEnabled;

		private void OnEnable()
		{
			isEnabled = true;
		}

		private void OnDisable()
		{
			isEnabled = false;
		}
	}
}
