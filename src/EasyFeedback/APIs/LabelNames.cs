/*
 * One string per label color, from green through lime.
 */
using UnityEngine;

namespace EasyFeedback.APIs
{
    [System.Serializable]
    public struct LabelNames
    {
        public string green, yellow, orange, red, purple, blue, sky, lime;
    }
}
