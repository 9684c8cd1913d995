#pragma warning disable CS1591
namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// <c>[ExcludeFromCodeCoverage]</c> tells code coverage tools to ignore the code. It's not a question of the
    /// quality of the code, but of the value in testing it. Often tests like this come
    /// down to simply executing the code to see if an exception comes out. For example,
    /// worrying about whether a <c>ToString</c> override fails seems silly when it will only
    /// ever be used for diagnostics.
    /// </summary>
    public class ExcludeFromCodeCoverageAttribute : Attribute
    {
    }
}
