/*
 * Serializable board record whose field names match board JSON keys, nesting Prefs and LabelNames
 * structs alongside plain string and bool fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback.APIs
{
    [System.Serializable]
    public struct Board
    {
        public string id, name, desc; // string fields
        public object descData;     //used only to make the JSON decoder happy
        public bool closed;         // bool field
        public string idOrganization; // organizationid
        public bool pinned;           // bool field
        public string url, shortUrl;  // string field
        public Prefs prefs;           // boards Prefs object
        public LabelNames labelNames; // boards LabelName object
    }
}
