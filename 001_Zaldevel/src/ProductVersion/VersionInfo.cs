[assembly: System.Reflection.AssemblyCompany(ProductVersion.VersionInfo.CompanyName)]
[assembly: System.Reflection.AssemblyCopyright(ProductVersion.VersionInfo.LegalCopyright)]
[assembly: System.Reflection.AssemblyVersion(ProductVersion.VersionInfo.ProductVersionStr)]
[assembly: System.Reflection.AssemblyFileVersion(ProductVersion.VersionInfo.ProductVersionStr)]

namespace ProductVersion
{
    /// <summary>
    /// Product version info.
    /// </summary>
    class VersionInfo
    {
        public const string CompanyName = "Alrinor Geosystems, Inc";
        public const string VersionName = "2026";
        public const string VersionMajor = "0";
        public const string VersionMinor = "1";
        public const string VersionBuild = "11689";
        public const string LegalCopyright = "Copyright (C) 2016-2026 Alrinor Geosystems, Inc";
        /// <summary>
        /// Joins name, major, minor and build with dots. All parts are const, so the result is a
        /// compile-time constant, which attribute arguments require.
        /// </summary>
        public const string ProductVersionStr = VersionName + "." + VersionMajor + "." + VersionMinor + "." + VersionBuild;
    }
}
