namespace LitJson {
    /// <summary>
    /// Represents a token of a JSON stream.
    /// </summary>
    public enum JsonToken {
        /// <summary>
        /// Represents no token.
        /// </summary>
        None,

        /// <summary>
        /// Represents the beginning of an object.
        /// </summary>
        ObjectStart,

        /// <summary>
        /// Represents a property name.
        /// </summary>
        PropertyName,

        /// <summary>
        /// Represents the end of an object.
        /// </summary>
        ObjectEnd,

        /// <summary>
        /// Represents the beginning of an array.
        /// </summary>
        ArrayStart,

        /// <summary>
        /// Represents the end of an array.
        /// </summary>
        ArrayEnd,

        /// <summary>
        /// Represents an integer value.
        /// </summary>
        Int,

        /// <summary>
        /// Represents a long value.
        /// </summary>
        Long,

        /// <summary>
        /// Represents a double value.
        /// </summary>
        Double,

        /// <summary>
        /// Represents a string value.
        /// </summary>
        String,

        /// <summary>
        /// Represents a boolean value <see langword="true" /> or
        /// <see langword="false" />.
        /// </summary>
        Boolean,

        /// <summary>
        /// Represents the value <see langword="null" />.
        /// </summary>
        Null
    }
}
