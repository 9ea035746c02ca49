#region Header
/**
 * ImporterFunc.cs
 *   Delegate for custom type importers.
 **/
#endregion
using System;
namespace LitJson {
    /// <summary>
    /// Untyped form mapping one object to another; the public generic form below fixes input and
    /// output types.
    /// </summary>
    internal delegate object ImporterFunc (object input);
    /// <summary>
    /// A delegate for custom type importers.
    /// </summary>
    public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}
