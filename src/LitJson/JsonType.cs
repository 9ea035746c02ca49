/*
 * Kinds of JSON value; None is 0, so an unset JsonType defaults to it.
 */
namespace LitJson {
    public enum JsonType
    {
        None,

        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }
}
