namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// This API supports the product infrastructure and is not intended to be       
    /// used directly from your code.    
    /// </summary>
    /// <remarks>     
    /// Indicate the version of "Capture checking of ref-like types", also known as "Scoped Ref" or "Ref Safe Rules".    
    /// 
    /// This attribute is emitted to indicate which rules should be in effect while interpreting the definition of this module.    
    /// Absence of this attribute implies "version 1" to be in effect.
    /// </remarks>    
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : global::System.Attribute
    {
        /// <summary>
        /// The version number tells which ref-safety rules apply to this module; when the attribute
        /// is absent, version 1 is assumed.
        /// </summary>
        public RefSafetyRulesAttribute(int version)
            => this.Version = version;

        public readonly int Version;
    }
}
