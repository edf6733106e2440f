/*
 * Holds constant strings that describe the assembly's name, product, description and build
 * configuration, so they are written in one place.
 */
#region AssemblyRef Class

internal class AssemblyRef
{
    /// <summary>
    /// This is the same resource base name that SR's constructor loads.
    /// </summary>
    public const string BaseResourceName = "Infragistics.SyntaxParsing.strings";
    internal const string AssemblyPrefix = "Fensarix";
    internal const string AssemblyName = "Fensarix.SyntaxParsing.v11.2";
    internal const string AssemblyProduct = "Fensarix.SyntaxParsing";
    internal const string AssemblyDescriptionBase = "Infragistics syntax parsing class library";
    internal const string Configuration = "Release";
    internal const string ProductTitleSuffix = "";
}
#endregion //AssemblyRef Class
