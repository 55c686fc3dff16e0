// Plain stand-in for Unity's Input (mouse buttons, mouse position and touches) with the Touch struct and the
// TouchPhase enum. There is no device: the host or a test sets the state with Input.SetMouse and
// Input.SetTouches (not Unity's). A button's Down/Up flag lasts one frame: from the call that changed the
// button until the end of the next frame that Engine.Step runs.
namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Ended = 3 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        const int Buttons = 3;
        static readonly bool[] s_Held = new bool[Buttons];
        // The frame (Time.frameCount when set, plus one) through which the Down/Up flag holds; -1 = none.
        static readonly int[] s_DownUntil = new int[Buttons], s_UpUntil = new int[Buttons];
        static Touch[] s_Touches;

        static Input() { ResetInput(); }

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) { return Valid(button) && s_Held[button]; }
        public static bool GetMouseButtonDown(int button) { return Valid(button) && Time.frameCount <= s_DownUntil[button]; }
        public static bool GetMouseButtonUp(int button) { return Valid(button) && Time.frameCount <= s_UpUntil[button]; }
        static bool Valid(int button)
        {
            if (button < 0 || button >= Buttons) throw new System.ArgumentException("Invalid mouse button index.");
            return true;
        }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length) throw new System.ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        /// <summary>Not Unity's: moves the pointer and holds or releases a mouse button (a change raises its
        /// Down or Up flag for one frame).</summary>
        public static void SetMouse(Vector3 position, bool down, int button = 0)
        {
            mousePosition = position;
            if (s_Held[button] == down) return;
            s_Held[button] = down;
            if (down) s_DownUntil[button] = Time.frameCount + 1; else s_UpUntil[button] = Time.frameCount + 1;
        }

        /// <summary>Not Unity's: the touches that Input reports until the next call (none: no touch).</summary>
        public static void SetTouches(params Touch[] touches) { s_Touches = (Touch[])(touches ?? new Touch[0]).Clone(); }

        internal static void ResetInput()
        {
            for (int i = 0; i < Buttons; i++) { s_Held[i] = false; s_DownUntil[i] = s_UpUntil[i] = -1; }
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
