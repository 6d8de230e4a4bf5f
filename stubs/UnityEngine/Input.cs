// Stand-in for UnityEngine.Input (+ Gyroscope, KeyCode): keys and mouse buttons are set by the host through
// SimulateKey/SimulateMouse between frames; GetXxxDown/Up are true during the frame that follows the change.
// "Mouse X"/"Mouse Y" are the mouse movement since the last frame (0.1 per pixel); other axes are 0. The gyroscope
// reports no rotation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// The keys the game asks for (K and L by name).
	public enum KeyCode
	{
		Escape,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha9,
		A, D, K, L, N, S, W, X,
		RightArrow, LeftArrow,
		LeftShift,
		Menu
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }

		public Vector3 rotationRateUnbiased
		{
			get { return Vector3.zero; }
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
		static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		static Vector3 lastFrameMouse;
		static readonly Gyroscope gyroscope = new Gyroscope();

		public static Vector3 mousePosition { get; private set; }

		public static Gyroscope gyro
		{
			get { return gyroscope; }
		}

		// Host side: moves the mouse and presses or releases a button (0 left, 1 right, 2 middle).
		public static void SimulateMouse(int button, bool down, Vector3 position)
		{
			mousePosition = position;
			if (mouseHeld[button] == down)
				return;
			mouseHeld[button] = down;
			(down ? mouseDown : mouseUp)[button] = true;
		}

		public static void SimulateKey(KeyCode key, bool down)
		{
			if (down ? !held.Add(key) : !held.Remove(key))
				return;
			(down ? pressed : released).Add(key);
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return pressed.Contains(key);
		}

		// A letter key by its name ("k").
		public static bool GetKeyDown(string name)
		{
			return Enum.TryParse(name, true, out KeyCode key) && GetKeyDown(key);
		}

		public static bool GetMouseButton(int button)
		{
			return mouseHeld[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mouseDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return mouseUp[button];
		}

		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Mouse X":
					return (mousePosition.x - lastFrameMouse.x) * 0.1f;
				case "Mouse Y":
					return (mousePosition.y - lastFrameMouse.y) * 0.1f;
				default:
					return 0f;
			}
		}

		// End of frame: the edges are over.
		internal static void EndFrame()
		{
			pressed.Clear();
			released.Clear();
			Array.Clear(mouseDown, 0, 3);
			Array.Clear(mouseUp, 0, 3);
			lastFrameMouse = mousePosition;
		}

		internal static void Reset()
		{
			held.Clear();
			Array.Clear(mouseHeld, 0, 3);
			EndFrame();
			mousePosition = lastFrameMouse = Vector3.zero;
			gyroscope.enabled = false;
		}
	}
}
