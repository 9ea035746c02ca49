// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode (not the engine): mouse, touches and keys as fed by the host
// (UnityHost.MouseDown, SetTouches, KeyDown, ...). "Down" and "Up" states last the frame they happen in; a touch that began or
// moved is stationary the next frame and an ended touch is gone.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        UpArrow = 273,
        DownArrow = 274,
        RightShift = 303,
        LeftShift = 304
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly bool[] mouseHeld = new bool[3];
        private static readonly bool[] mouseDown = new bool[3];
        private static readonly bool[] mouseUp = new bool[3];
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly List<Touch> touchList = new List<Touch>();

        static Input()
        {
            UnityHost.resetting += () =>
            {
                for (int i = 0; i < 3; i++)
                {
                    mouseHeld[i] = mouseDown[i] = mouseUp[i] = false;
                }
                keysHeld.Clear();
                keysDown.Clear();
                touchList.Clear();
                mousePosition = Vector3.zero;
            };
        }

        /// <summary>Mouse position in pixels (bottom left 0,0; z is 0).</summary>
        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount { get { return touchList.Count; } }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !mouseHeld[button])
            {
                mouseDown[button] = true;
            }
            else if (!pressed && mouseHeld[button])
            {
                mouseUp[button] = true;
            }
            mouseHeld[button] = pressed;
        }

        internal static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && keysHeld.Add(key))
            {
                keysDown.Add(key);
            }
            else if (!pressed)
            {
                keysHeld.Remove(key);
            }
        }

        /// <summary>Replaces the touches.</summary>
        internal static void SetTouches(Touch[] newTouches)
        {
            touchList.Clear();
            touchList.AddRange(newTouches);
        }

        /// <summary>End of frame: clears the one-frame Down/Up states and moves touches on to their next phase.</summary>
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                mouseDown[i] = mouseUp[i] = false;
            }
            keysDown.Clear();
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                touchList[i] = t;
            }
        }
    }
}
