/*
 * Serializable label record: its id, name and color.
 */
using UnityEngine;

namespace EasyFeedback.APIs
{
    [System.Serializable]
    public struct Label
    {
        public string id, name, color;
    }
}
