// Stands in for Unity's device input and screen: Input (no keys, buttons or touches are ever down, but for a screen
// tap a host asks for through Engine.TapScreen, released in the next frame; the mouse rests where the last tap was,
// the origin at first), Touch, Gyroscope, Screen (a fixed 640x1136 portrait view), TouchScreenKeyboard (opens, keeps
// its text, and is done when whoever drives it sets active to false).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public TouchPhase phase { get; set; }
	}

	public sealed class Gyroscope
	{
		public bool enabled { get; set; }
		/// <summary>
		/// Always straight down, whatever the device, whereas Unity reads the gyroscope's sensor.
		/// </summary>
		public Vector3 gravity { get { return new Vector3(0f, -1f, 0f); } }
	}

	public sealed class Input
	{
		static readonly Gyroscope gyro_ = new Gyroscope();
		internal static int mouse_up_frame_ = -1;
		internal static Vector3 mouse_position_;

		public static Vector3 mousePosition { get { return mouse_position_; } }
		public static int touchCount { get { return 0; } }
		public static Gyroscope gyro { get { return gyro_; } }

		public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKeyUp(string name) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouse_up_frame_ == Time.frameCount; }
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }

		internal static void Reset() { gyro_.enabled = false; mouse_up_frame_ = -1; mouse_position_ = Vector3.zero; TouchScreenKeyboard.open_.Clear(); }
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		/// <summary>
		/// Setting it only stores the value, and width and height stay 640 and 1136; Unity rotates
		/// the screen and swaps them in landscape.
		/// </summary>
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	public sealed class TouchScreenKeyboard
	{
		internal static readonly List<TouchScreenKeyboard> open_ = new List<TouchScreenKeyboard>();
		bool active_ = true;

		TouchScreenKeyboard(string text) { this.text = text ?? ""; }

		/// <summary>
		/// The keyboard type, the flags and the placeholder are ignored, and nothing here ever sets
		/// wasCanceled, which Unity sets when the user cancels.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			var k = new TouchScreenKeyboard(text);
			open_.Add(k);
			return k;
		}

		public static bool visible { get { return open_.Exists(k => k.active_); } }

		public string text { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }
		public bool active
		{
			get { return active_; }
			set
			{
				active_ = value;
				if (!value) { done = true; open_.Remove(this); }
			}
		}
	}
}
