// Stand-in for the Unity engine (UnityEngine): Screen, a phone screen of 1080 x 1920 pixels (portrait) unless set.
namespace UnityEngine
{
	public static class Screen
	{
		static int s_Width = 1080;
		static int s_Height = 1920;

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}
	}
}
