// Stand-in for the Unity engine (input: Input, Touch, TouchPhase): touches and the mouse are values the host or a test sets; none by default.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// The host's values take effect at the next frame (latched before the frame's Updates): a mouse
	/// button reads as Down in the first frame it is held and Up in the first frame it is let go.
	/// Touches given with SetTouches are seen in the next frame as given; after each frame a Began or
	/// Moved touch turns Stationary and an Ended or Canceled one goes away. EngineHost.Reset clears all.
	/// </summary>
	public static class Input
	{
		static readonly bool[] buttons = new bool[3];
		static bool[] now = new bool[3], before = new bool[3];
		static Touch[] current = new Touch[0];
		static Touch[] given;

		public static Vector3 mousePosition;
		public static bool touchSupported = true;

		static Input()
		{
			EngineHost.BeforeUpdate += Latch;
			EngineHost.Resetting += () =>
			{
				for (int i = 0; i < buttons.Length; i++) buttons[i] = now[i] = before[i] = false;
				current = new Touch[0];
				given = null;
				mousePosition = Vector3.zero;
			};
		}

		// ---- for the host and tests ----
		public static void SetTouches(params Touch[] touches) { given = (Touch[])touches.Clone(); }
		public static void SetMouseButton(int button, bool held) { buttons[button] = held; }
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }

		static void Latch()
		{
			before = now;
			now = (bool[])buttons.Clone();
			if (given != null)
			{
				current = given;
				given = null;
				return;
			}
			var next = new List<Touch>();
			foreach (Touch t in current)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
					continue;
				Touch s = t;
				s.phase = TouchPhase.Stationary;
				next.Add(s);
			}
			current = next.ToArray();
		}

		// ---- what the scripts read ----
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }

		public static bool GetMouseButton(int button) { return now[button]; }
		public static bool GetMouseButtonDown(int button) { return now[button] && !before[button]; }
		public static bool GetMouseButtonUp(int button) { return !now[button] && before[button]; }
	}
}
