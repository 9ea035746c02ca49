#region Header
/**
 * PropertyMetadata.cs
 *   Stores information about properties and fields.
 **/
#endregion
using System;
using System.Reflection;
namespace LitJson {
    internal struct PropertyMetadata {
        /// <summary>
        /// Info holds the reflected member; IsField tells whether to treat it as a field or a
        /// property.
        /// </summary>
        public MemberInfo Info;
        public bool       IsField;
        public Type       Type;
    }
}
