#region Header
/**
 * ParserToken.cs
 *   Internal representation of the tokens used by the lexer and the parser.
 **/
#endregion
namespace LitJson {
    /// <summary>
    /// None is fixed at 65536, so the members after it take consecutive values from 65537 upward,
    /// Number through Epsilon.
    /// </summary>
    internal enum ParserToken {
        // Lexer tokens
        None = 65536,
        Number,
        True,
        False,
        Null,
        CharSeq,
        Char,
        Text,
        Object,
        ObjectPrime,
        Pair,
        PairRest,
        Array,
        ArrayPrime,
        Value,
        ValueRest,
        String,
        // Terminal symbol
        End,
        // The empty rule
        Epsilon
    }
}
