namespace Microsoft.CodeAnalysis
{
    /// <summary>
    ///     This API supports the product infrastructure and is not intended to be 
    ///     used directly from your code. It is marked internal and Embedded.
    /// </summary> 
    ///<remarks>
    ///<b>All members of this namespace, including this type, supports the compiler infrastructure and is not intended to be 
    ///used from source code.</b>
    ///</remarks>
    internal sealed class EmbeddedAttribute : global::System.Attribute { }
}
