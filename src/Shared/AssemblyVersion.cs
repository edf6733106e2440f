/*
 * Holds the assembly's version, company and configuration strings as constants; the private
 * constructor stops outside code from creating an instance.
 */
namespace Infragistics.Shared
{
    #region AssemblyVersion Class

    internal sealed class AssemblyVersion
    {
        public const string MajorMinor = "11.2";
        public const string Build = "20112";
        public const string Revision = "2050";
        /// <summary>
        /// Version joins MajorMinor, Build and Revision with dots but is a separate literal, so all
        /// four must be edited together.
        /// </summary>
        public const string Version = "11.2.20112.2050";
        public const string ToolBoxBitmapFolder = "ToolboxBitmaps.CLR2.";
        public const string CompanyName = "Infragistics Inc.";
        public const string EndCopyrightYear = "2011";
        public const string SatelliteContractVersion = "11.2.0.0";
        public const string Configuration = "Release";

        private AssemblyVersion()
        {
        }
    }
    #endregion //AssemblyVersion Class
}
