using System;
using System.Windows.Forms;
using TalraBex.HelperDlls;

namespace TalraBex
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // A second start brings the first one forward and ends.
            if (MeUpdater.PrevInstanceSetFocus()) return;
            // An update waits to be put in place: the helper does it and starts the program again.
            if (new MeHelper().Run()) return;
            new MeUpdater().Run();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
