/*
 * Exposes the shared string customizer and forwards string and object lookups to SR, giving public
 * callers one static class for the assembly's resources.
 */
using System.Runtime.InteropServices;

#region ResourceCustomizerLocator Class

internal static class ResourceCustomizerLocator
{
    /// <summary>
    /// Created once during type initialization and read by both SR and Resources.Customizer, so
    /// both see the same table.
    /// </summary>
    internal static readonly Infragistics.SyntaxParsing.GrammarResourceCustomizer Customizer = new Infragistics.SyntaxParsing.GrammarResourceCustomizer();
}
#endregion //ResourceCustomizerLocator Class

namespace Infragistics.SyntaxParsing
{
    #region Resources Class

    [ComVisible(false)]
    public static class Resources
    {
        public static GrammarResourceCustomizer Customizer
        {
            get { return ResourceCustomizerLocator.Customizer; }
        }

        public static string GetString(string name, params object[] args)
        {
            return Infragistics.Shared.SR.GetString(name, args);
        }

        public static string GetString(string name)
        {
            return Infragistics.Shared.SR.GetString(name);
        }

        /// <summary>
        /// Objects bypass the customizer, which affects only strings.
        /// </summary>
        public static object GetObject(string name)
        {
            return Infragistics.Shared.SR.GetObject(name);
        }
    }
    #endregion //Resources Class
}
