using System;
using System.Windows.Forms;
using System.IO;

namespace TalraBex.HelperDlls
{
    static class MeUtils
    {
		public static bool IsRunning(string AppName)
		{
			System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(AppName);
			if (processes.Length > 0) return true;
			else return false;
		}

		public static bool NeedsPermissionsFolder(string FolderPath)
        {
            bool rslt = false;
            try
            {
                File.WriteAllText(FolderPath + "test.txt", "test");
                System.IO.File.Delete(FolderPath + "test.txt");
            }
            catch
            {
                rslt = true;
            }
            return rslt;
        }

        public static bool ExecApp(string AppExeFileName, string CommandLine, bool Elevate = false, bool Wait = false)
        {
            bool rslt = false;

            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.UseShellExecute = Wait;
            startInfo.FileName = AppExeFileName;
            startInfo.Arguments = CommandLine;

            if (Elevate) { startInfo.Verb = "runas"; startInfo.UseShellExecute = true; }
            else startInfo.UseShellExecute = Wait;

            try
            {
                using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(startInfo))
                {
                    if (Wait && proc != null) proc.WaitForExit();
                }
                rslt = true;
            }
            catch
            {
                ;
            }

            return rslt;
        }

        public static bool ExecDllNoLock(string fileName, string className, string dparams)
        {
            bool rslt = false;
            try
            {
                byte[] dllB = File.ReadAllBytes(fileName);
                System.Reflection.Assembly dll = System.Reflection.Assembly.Load(dllB);
                Type dllT = dll.GetType(className);

                object o = Activator.CreateInstance(dllT);
                System.Reflection.MethodInfo[] mif = dllT.GetMethods();
                rslt = (bool)mif[0].Invoke(o, new object[] { dparams });
            }
            catch {;}
            return rslt;
        }
    }
}
