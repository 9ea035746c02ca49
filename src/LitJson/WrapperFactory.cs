#region Header
/**
 * WrapperFactory.cs
 *   Delegate for object wrapper generators.
 **/
#endregion
namespace LitJson {
    /// <summary>
    /// Parameterless, so each call leaves it to the factory which IJsonWrapper to return.
    /// </summary>
    public delegate IJsonWrapper WrapperFactory();
}
