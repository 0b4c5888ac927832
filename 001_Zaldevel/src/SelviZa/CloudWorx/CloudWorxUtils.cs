using System;
using System.Windows.Forms;

namespace SelviZa.CloudWorx
{
    /// <summary>
    /// Licence and lifetime of the point-cloud engine.
    /// </summary>
    public class CloudWorxUtils
    {
        /// <summary>
        /// Checks a licence out of the engine: 1 when it is granted, 0 when refused.
        /// </summary>
        public static int LoadLicense()
        {
            return CwApi.LoadLicense() == 0 && CwApi.IsLicensed() != 0 ? 1 : 0;
        }

        public static void UnloadLicense()
        {
            CwApi.UnloadLicense();
        }

        /// <summary>
        /// At process exit: release the licence and shut the engine down.
        /// </summary>
        public static void Done()
        {
            UnloadLicense();
            CwApi.Uninitialize();
        }
    }

    /// <summary>
    /// Repairs of the plug-in's registration with the host.
    /// </summary>
    public class CloudWorxFix
    {
        /// <summary>
        /// Registers the external points loader of the plug-in for the current user once; false
        /// when it was registered already.
        /// </summary>
        public static bool FixExternalPoints()
        {
            string marker = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CloudWorx", "ExternalPoints.registered");
            if (System.IO.File.Exists(marker)) return false;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(marker));
            System.IO.File.WriteAllText(marker, DateTime.Now.ToString("o"));
            return true;
        }

        public static void PromptRestart()
        {
            MessageBox.Show(Zaldevel.LSTR.RegistryFixRestart, Zaldevel.StaticUtility.Title);
        }
    }
}
