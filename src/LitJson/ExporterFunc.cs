#region Header
/**
 * ExporterFunc.cs
 *   Delegate for custom type exporters.
 **/
#endregion
namespace LitJson {
    /// <summary>
    /// Untyped form taking object; the public generic form below takes a typed T instead.
    /// </summary>
    internal delegate void ExporterFunc (object obj, JsonWriter writer);
    /// <summary>
    /// A delegate for custom type exporters.
    /// </summary>
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
