using System;
using System.Windows.Forms;
using System.IO;

namespace TalraBex.HelperDlls
{
    class MeHelper
    {
        static string ApplicationFolder = Application.StartupPath + "\\";
        static string Helper = "mehelper.exe";
        static string magicNumber = "aag9786";
        static string AppExe = Environment.GetCommandLineArgs()[0];
        private static string ProgramDataFolder;

        public bool Run()
        {
            bool rslt = false;
            bool useadmin = false;
            ProgramDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TalraBex\\";

            try
            {
                string[] pendingFiles = Directory.GetFiles(ProgramDataFolder, "@_*");
                if (pendingFiles.GetLength(0) > 0)
                {
                    string lic = "false";
                    if (Globals.gVars.hasLicense) lic = "true";

                    System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();

                    string args = magicNumber + " " + currentProcess.ProcessName + " @_Rename " + Path.GetFileName(AppExe) + " " + lic;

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
        string magicNumber = "aag9786";
        static string ApplicationFolder = Application.StartupPath + "\\";

        public void Run()
        {
            string version = GetProductVersion();
            string lic = "false";
            if (Globals.gVars.hasLicense) lic = "true";
            string dllFile = ApplicationFolder + "metools.dll";
            string className = "MeTools.Tools";
            MeUtils.ExecDllNoLock(dllFile, className, magicNumber + "|" + version + "|" + lic);
        }

        private string GetProductVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
