#region Header
/**
 * IJsonWrapper.cs
 *   Interface that represents a type capable of handling all kinds of JSON
 *   data. This is mainly used when mapping objects through JsonMapper, and
 *   it's implemented by JsonData.
 **/
#endregion
using System.Collections;
using System.Collections.Specialized;
namespace LitJson {
    /// <summary>
    /// Extends both IList and IOrderedDictionary, so one wrapper can be reached by index like an
    /// array or by key like an ordered object.
    /// </summary>
    public interface IJsonWrapper : IList, IOrderedDictionary {
        /// <summary>
        /// Each Is flag corresponds to one JsonType kind and to one Get and Set pair below.
        /// </summary>
        bool IsArray { get; }
        bool IsBoolean { get; }
        bool IsDouble { get; }
        bool IsInt { get; }
        bool IsLong { get; }
        bool IsObject { get; }
        bool IsString { get; }
        bool GetBoolean ();
        double GetDouble ();
        int GetInt ();
        JsonType GetJsonType ();
        long GetLong ();
        string GetString ();
        void SetBoolean (bool val);
        void SetDouble (double val);
        void SetInt (int val);
        /// <summary>
        /// Sets the kind directly, alongside the typed setters.
        /// </summary>
        void SetJsonType (JsonType type);
        void SetLong (long val);
        void SetString (string val);
        /// <summary>
        /// Two forms: one returns the JSON text, the other writes into a supplied JsonWriter.
        /// </summary>
        string ToJson ();
        void ToJson (JsonWriter writer);
    }
}
