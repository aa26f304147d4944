// Stand-in for the Unity engine (UnityEngine): Input, the touch (mouse button 0), mouse position, keys and axes as
// the host sets them through Engine.SetTouch, SetMousePosition, PressKey and SetAxis.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static bool s_Mouse;
		internal static bool s_MouseDown;
		internal static bool s_MouseUp;
		internal static Vector3 s_MousePosition = Vector3.zero;
		internal static readonly Queue<bool> s_TouchQueue = new Queue<bool>();
		internal static bool s_LastQueued;
		internal static HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		internal static void QueueTouch(bool down)
		{
			if (down == s_LastQueued)
				return;
			s_LastQueued = down;
			s_TouchQueue.Enqueue(down);
		}

		internal static void BeginFrame()
		{
			bool previous = s_Mouse;
			if (s_TouchQueue.Count > 0)
				s_Mouse = s_TouchQueue.Dequeue();
			s_MouseDown = s_Mouse && !previous;
			s_MouseUp = !s_Mouse && previous;
			if (s_Keys.Count == 0 && s_PendingKeys.Count == 0)
				return;
			s_Keys = s_PendingKeys;
			s_PendingKeys = new HashSet<KeyCode>();
		}

		internal static void Reset()
		{
			s_Mouse = false;
			s_MouseDown = false;
			s_MouseUp = false;
			s_MousePosition = Vector3.zero;
			s_TouchQueue.Clear();
			s_LastQueued = false;
			s_PendingKeys = new HashSet<KeyCode>();
			s_Keys = new HashSet<KeyCode>();
			s_Axes.Clear();
		}

		public static bool GetMouseButton(int button)
		{
			// Only button 0 is tracked in this stub, so buttons 1 and 2 always give false here,
			// while Unity reports all three mouse buttons.
			return button == 0 && s_Mouse;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && s_MouseUp;
		}

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		public static bool GetKey(KeyCode key)
		{
			if (key == KeyCode.Mouse0)
				return s_Mouse;
			// BeginFrame swaps the pending set into s_Keys and then empties the pending set, so a
			// pressed key reads true for one frame only, unlike Unity, where GetKey stays true for
			// as long as the key is held.
			return s_Keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			if (key == KeyCode.Mouse0)
				return s_MouseDown;
			// For keys other than Mouse0 this is the same test as GetKey, unlike Unity, which
			// gives true only on the frame the key went down.
			return s_Keys.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			float v;
			// An axis that was never set gives 0 in this stub, unlike Unity, which throws an
			// ArgumentException for an axis not set up in its input settings.
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F8 = 289,
		F9 = 290,
		F10 = 291,
		F11 = 292,
		F12 = 293,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton3 = 333,
		JoystickButton4 = 334,
		JoystickButton5 = 335,
		JoystickButton6 = 336,
		JoystickButton7 = 337,
		JoystickButton8 = 338,
		JoystickButton9 = 339,
		JoystickButton10 = 340,
		JoystickButton11 = 341,
		JoystickButton12 = 342,
		JoystickButton13 = 343,
		JoystickButton14 = 344,
		JoystickButton15 = 345,
		JoystickButton16 = 346,
		JoystickButton17 = 347,
		JoystickButton18 = 348,
		JoystickButton19 = 349,
		Joystick1Button0 = 350,
		Joystick1Button1 = 351,
		Joystick1Button2 = 352,
		Joystick1Button3 = 353,
		Joystick1Button4 = 354,
		Joystick1Button5 = 355,
		Joystick1Button6 = 356,
		Joystick1Button7 = 357,
		Joystick1Button8 = 358,
		Joystick1Button9 = 359,
		Joystick1Button10 = 360,
		Joystick1Button11 = 361,
		Joystick1Button12 = 362,
		Joystick1Button13 = 363,
		Joystick1Button14 = 364,
		Joystick1Button15 = 365,
		Joystick1Button16 = 366,
		Joystick1Button17 = 367,
		Joystick1Button18 = 368,
		Joystick1Button19 = 369
	}
}
