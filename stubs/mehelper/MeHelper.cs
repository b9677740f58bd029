// Stand-in for the maker's update helper (mehelper.exe), written from its caller, MeHelper.Run.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace MeHelperStub
{
    static class Program
    {
        /// <summary>
        /// Arguments: magic, the program's process name, "@_Rename", the program's exe file and
        /// the licence flag. Waits for the program to end, moves each waiting @_NAME of the
        /// program-data folder over NAME in the program's folder, and starts the program again.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length < 4 || args[0] != "aag9786" || args[2] != "@_Rename") return 1;

            int self = Process.GetCurrentProcess().Id;
            while (Process.GetProcessesByName(args[1]).Any(p => p.Id != self))
            {
                Thread.Sleep(200);
            }

            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TalraBex");
            string appFolder = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string waiting in Directory.GetFiles(dataFolder, "@_*"))
            {
                string target = Path.Combine(appFolder, Path.GetFileName(waiting).Substring(2));
                File.Copy(waiting, target, true);
                File.Delete(waiting);
            }

            // The program comes back once this helper has ended: under Mono the helper runs on the
            // program's runtime and name, and the program's single-instance check would find it.
            // The program starts through its launcher (a runtime named after it) where there is one.
            string launcher = Path.Combine(appFolder, Path.GetFileNameWithoutExtension(args[3]));
            ProcessStartInfo startInfo = new ProcessStartInfo("/bin/sh",
                "-c \"while kill -0 $0 2>/dev/null; do sleep 0.1; done; exec \\\"$@\\\"\" " + self + " " +
                (File.Exists(launcher) ? "\"" + launcher + "\" " : "mono ") + "\"" + args[3] + "\"");
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = appFolder;
            Process.Start(startInfo);
            return 0;
        }
    }
}
