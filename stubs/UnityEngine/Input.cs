// Stand-in for Unity's input types: the host engine is not on this machine; only what the game calls.
// There is no screen, keyboard or mouse here: no touches, no key or button is ever down.
using System;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
	}

	public enum TouchPhase
	{
		Began,
		Ended,
	}

	public struct Touch
	{
		public TouchPhase phase { get; }
		public Vector2 position { get; }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		/// <summary>There are never touches, so every index is out of bounds (Unity throws here too).</summary>
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(string name) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public enum TouchScreenKeyboardType
	{
		Default,
	}

	/// <summary>No keyboard appears: it holds its text and stays open (not done) until someone sets done.</summary>
	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return new TouchScreenKeyboard { text = text ?? "" };
		}
	}
}
