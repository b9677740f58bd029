using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.InteropServices;

namespace TalraBex.HelperDlls
{
    class MeUpdater
    {
        const char CHAR_LF = (char)10;
        const char CHAR_PIPE = (char)124;
        const char CHAR_COMMA = (char)44;

        static string magicNumber = "aag9786";
        static string className = "ProcLib.proc";
        static string updateListFileName = "manifest.mfl";
        static string URL = System.Configuration.ConfigurationManager.AppSettings["UpdateURL"] ?? "http://www.updates-server.example/updates/";

        private static string ProgramDataFolder;

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        //===================================================================================


        public void Run()
        {
            //Check if the previous instance is updating
            if (PrevInstance()) { return; }

            try
            {
                ProgramDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TalraBex\\";
                bool rslt = false;
                string localManifest = "";
                string remoteManifest = "";
                string tempFolder = Path.GetTempPath();

                //*************************** VERIFY LOCAL FILES *********************************

                //check if the local folder exists, if not then create it
                if (!Directory.Exists(ProgramDataFolder))
                {
                    Directory.CreateDirectory(ProgramDataFolder);
                }

                //********************************* LOCAL STUFF *********************************

                //check if the local manifest file exist, if not then create it
                if (!File.Exists(ProgramDataFolder + updateListFileName))
                {
                    File.WriteAllText(ProgramDataFolder + updateListFileName, "");
                }

                //Read local manifest file
                localManifest = File.ReadAllText(ProgramDataFolder + updateListFileName);
                //************************** REMOTE STUFF*********************************

                //Read remote manifest file
                WebIO.webdata.chunkSize = 10240;
                remoteManifest = WebIO.webdata.readFromWeb(URL, updateListFileName);
                remoteManifest = remoteManifest.Replace("\r", "");
                if (remoteManifest != null && remoteManifest != "")
                {
                    string[] buff = remoteManifest.Split(CHAR_LF);
                    string[] localEntries = localManifest.Replace("\r", "").Split(CHAR_LF);

                    foreach (string s in buff)
                    {
                        string[] chunk = s.Split(CHAR_PIPE);
                        // An entry is installed when a line of the local manifest names the same module.
                        if (!Array.Exists(localEntries, l => l.Split(CHAR_PIPE)[0] == chunk[0]))
                        {
                            rslt = false;
                            string folder = chunk[0] + "/";
                            string file = chunk[0] + ".dll";
                            string version = chunk[1];
                            string[] files = chunk[2].Split(CHAR_COMMA);

                            if (WebIO.webdata.downloadFromWeb(URL + folder, file, tempFolder))
                            {
                                foreach (string s1 in files)
                                {
                                    rslt = true;
                                    if (!WebIO.webdata.downloadFromWeb(URL + folder, s1, tempFolder))
                                    {
                                        rslt = false;
                                        break;
                                    }
                                }

                                if (rslt)
                                {
                                    if (ExecDllNoLock(tempFolder + file))
                                    {
                                        StreamWriter sw = File.AppendText(ProgramDataFolder + updateListFileName);
                                        sw.WriteLine(s);
                                        sw.Close();
                                    }
                                    else break;
                                }
                                else break;
                            }
                            else break;
                        }
                    }
                }
                //*************************** END REMOTE STUFF *********************************
            }
            catch
            {
            }
        }

        //===================================================================================

        private bool ExecDll(string fileName)
        {
            bool rslt = false;

            try
            {
                System.Reflection.Assembly dll = System.Reflection.Assembly.LoadFrom(fileName);
                Type dllT = dll.GetType(className);

                object o = Activator.CreateInstance(dllT);
                System.Reflection.MethodInfo[] mif = dllT.GetMethods();
                rslt = (bool)mif[0].Invoke(o, new object[] { magicNumber });
            }
            catch
            {
            }
            return rslt;
        }


        private bool ExecDllNoLock(string fileName)
        {
            bool rslt = false;

            try
            {
                byte[] dllB = File.ReadAllBytes(fileName);
                System.Reflection.Assembly dll = System.Reflection.Assembly.Load(dllB);
                Type dllT = dll.GetType(className);

                object o = Activator.CreateInstance(dllT);
                System.Reflection.MethodInfo[] mif = dllT.GetMethods();
                rslt = (bool)mif[0].Invoke(o, new object[] { magicNumber });
            }
            catch
            {
            }
            return rslt;
        }

        //===================================================================================

        public static bool PrevInstanceSetFocus()
        {
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] processCollection = System.Diagnostics.Process.GetProcessesByName(current.ProcessName);

            if (processCollection.Length > 1)
            {
                for (int x = 0; x < processCollection.Length; x++)
                {
                    if (processCollection[x].Id != current.Id)
                    {
                        IntPtr hWnd = processCollection[x].MainWindowHandle;

                        if (IsIconic(hWnd))
                        {
                            ShowWindowAsync(hWnd, 9);
                        }

                        SetForegroundWindow(hWnd);
                        return true;
                    }
                }
            }

            return false;
        }

        //===================================================================================

        public static bool PrevInstance()
        {
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] processCollection = System.Diagnostics.Process.GetProcessesByName(current.ProcessName);

            if (processCollection.Length > 1)
            {
                for (int x = 0; x < processCollection.Length; x++)
                {
                    if (processCollection[x].Id != current.Id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
