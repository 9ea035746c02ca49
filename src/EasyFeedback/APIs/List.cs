/*
 * Serializable list record holding its board id, a float pos, and closed and subscribed flags.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback.APIs
{
    [System.Serializable]
    public struct List
    {
        public string id;
        public string name;
        public bool closed;
        public string idBoard;
        public float pos;
        public bool subscribed;
    }
}
