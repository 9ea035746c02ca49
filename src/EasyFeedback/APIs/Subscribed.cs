/*
 * Serializable wrapper around a single bool value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback.APIs
{
    [System.Serializable]
    public struct Subscribed
    {
        public bool _value;        // bool field
    }
}
