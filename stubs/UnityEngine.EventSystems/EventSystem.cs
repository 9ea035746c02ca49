// Stand-in for Unity's EventSystem (not the engine): the scene's event system component; current is the first enabled one,
// and the pointer is over UI only when the host says so (UnityHost.SetPointerOverUI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
        internal static bool pointerOverUI;

        static EventSystem()
        {
            UnityHost.resetting += () =>
            {
                enabledSystems.Clear();
                pointerOverUI = false;
            };
        }

        /// <summary>The first enabled EventSystem, or null when the scenes have none.</summary>
        public static EventSystem current
        {
            get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
        }

        public bool IsPointerOverGameObject()
        {
            return pointerOverUI;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointerOverUI;
        }

        private void OnEnable()
        {
            enabledSystems.Add(this);
        }

        private void OnDisable()
        {
            enabledSystems.Remove(this);
        }
    }
}
