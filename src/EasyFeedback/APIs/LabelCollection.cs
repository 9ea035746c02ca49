/*
 * Wraps a Label array in a single serializable labels field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback.APIs
{
    [System.Serializable]
    public struct LabelCollection
    {
        public Label[] labels;
    }

}
