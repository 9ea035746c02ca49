/*
 * Wraps a List array in a single serializable lists field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback.APIs
{
    [System.Serializable]
    public struct ListCollection
    {
        public List[] lists;
    }
}
