// Stand-in for the Unity player's input and screen (not the engine): the host's part that sets the screen size and feeds
// mouse, touches, keys and whether the pointer is over UI, as a device would.
namespace UnityEngine
{
    public static partial class UnityHost
    {
        public static void SetScreen(int width, int height)
        {
            Screen.SetSize(width, height);
        }

        public static void MouseMove(Vector2 position)
        {
            Input.mousePosition = position;
        }

        public static void MouseDown(Vector2 position, int button = 0)
        {
            Input.mousePosition = position;
            Input.SetMouseButton(button, true);
        }

        public static void MouseUp(Vector2 position, int button = 0)
        {
            Input.mousePosition = position;
            Input.SetMouseButton(button, false);
        }

        /// <summary>The touches of the next frame (each with its phase); they go on as stationary until changed, ended ones go.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            Input.SetTouches(touches);
        }

        public static void KeyDown(KeyCode key)
        {
            Input.SetKey(key, true);
        }

        public static void KeyUp(KeyCode key)
        {
            Input.SetKey(key, false);
        }

        /// <summary>Whether the mouse and touches are over UI, as EventSystem.IsPointerOverGameObject reports.</summary>
        public static void SetPointerOverUI(bool overUI)
        {
            EventSystems.EventSystem.pointerOverUI = overUI;
        }
    }
}
