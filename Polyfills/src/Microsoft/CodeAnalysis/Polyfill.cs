namespace Microsoft.CodeAnalysis
{
    /// <summary>
    ///  Emitted to indicate that this assembly contains embedded types.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute { }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    ///  Emitted to indicate that a return value or parameter is readonly reference.
    /// </summary>
    internal sealed class IsReadOnlyAttribute : System.Attribute { }

    /// <summary>
    ///  Emitted to indicate that a type is unmanaged.
    /// </summary>
    internal sealed class IsUnmanagedAttribute : System.Attribute { }
}
