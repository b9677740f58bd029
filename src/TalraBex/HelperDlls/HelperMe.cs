using System;
using System.Windows.Forms;
using System.IO;

namespace TalraBex.HelperDlls
{
    class MeHelper
    {
        static string ApplicationFolder = Application.StartupPath + "\\";
        static string Helper = "mehelper.exe";
        static string mn = "aag9786";
        static string AppExe = Environment.GetCommandLineArgs()[0];
        private static string ProgramDataFolder;

        public bool Run()
        {
            bool rslt = false;
            bool useadmin = false;
            ProgramDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TalraBex\\";

            try
            {
                string[] temp = Directory.GetFiles(ProgramDataFolder, "@_*");
                if (temp.GetLength(0) > 0)
                {
                    string lic = "false";
                    if (Globals.gVars.hasLicense) lic = "true";

                    System.Diagnostics.Process proccom = System.Diagnostics.Process.GetCurrentProcess();

                    string args = mn + " " + proccom.ProcessName + " @_Rename " + Path.GetFileName(AppExe) + " " + lic;

                    if (MeUtils.NeedsPermissionsFolder("")) useadmin = true;
                    MeUtils.ExecApp(Helper, args, useadmin);
                    rslt = true;
                }
            }
            catch (DirectoryNotFoundException)
            {

            }

            return rslt;
        }
    }

    class MeTools
    {
        string mn = "aag9786";
        static string ApplicationFolder = Application.StartupPath + "\\";

        public void Run()
        {
            string k = GetProductVersion();
            string lic = "false";
            if (Globals.gVars.hasLicense) lic = "true";
            string dllFile = ApplicationFolder + "metools.dll";
            string className = "MeTools.Tools";
            bool rslt = MeUtils.ExecDllNoLock(dllFile, className, mn + "|" + k + "|" + lic);
        }

        private string GetProductVersion()
        {
            string k = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            System.Reflection.Assembly asb = System.Reflection.Assembly.GetExecutingAssembly();
            System.Diagnostics.FileVersionInfo fvInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(asb.Location);
            string productV = fvInfo.ProductVersion;
            return k;
        }
    }
}
