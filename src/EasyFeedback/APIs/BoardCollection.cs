/*
 * Wraps a Board array in a single serializable boards field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback.APIs
{
    [System.Serializable]
    public struct BoardCollection
    {
        public Board[] boards;
    }
}
