using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TalraBex.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void OpeningAPageShowsItsTextLaidOutAsOnThePage()
        {
            string file;
            using (Bitmap page = new Bitmap(1700, 500, PixelFormat.Format24bppRgb))
            using (Graphics g = Graphics.FromImage(page))
            using (Font font = new Font(FontFamily.GenericSansSerif, 28))
            {
                g.Clear(Color.White);
                g.DrawString("Hello brave world", font, Brushes.Black, 60, 60);
                g.DrawString("Second line", font, Brushes.Black, 60, 160);
                g.DrawString("far", font, Brushes.Black, 1300, 160);
                // The page is marked 300 dpi, as the made pages of Page are.
                page.SetResolution(300, 300);
                file = Page.Save(page, "text");
            }

            using (frmMain main = new frmMain())
            {
                main.OpenImage(file);

                string[] lines = Page.Field<RichTextBox>(main, "rtbText").Text
                    .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal("Hello brave world", lines[0].Trim());
                // "far" starts near x 1300, well right of where "Second line" ends, so at least
                // ten spaces must stand for the gap.
                Assert.Matches("^Second line {10,}far$", lines[1].Trim());
            }
        }

        [Fact]
        public void ASecondStartEndsWhileTheFirstRuns()
        {
            // The program runs through a copy of the runtime named after it, as its build lays out.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string launcherFolder = Path.Combine(Path.GetTempPath(), "talrabex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(launcherFolder);
            string launcher = Path.Combine(launcherFolder, "TalraBex");
            // Through this copy, both started processes run under the process name TalraBex.
            File.Copy("/usr/bin/mono-sgen", launcher);
            // Nothing listens there, so the update check ends at once.
            string config = Path.Combine(folder, "TalraBex.exe.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("http://www.updates-server.example/updates/", "http://127.0.0.1:1/"));

            Process first = Start(launcher, folder);
            Process second = null;
            try
            {
                // This gives the first start time to come up before the second one begins.
                System.Threading.Thread.Sleep(4000);
                second = Start(launcher, folder);

                // WaitForExit gives false if the second process is still running after 20 seconds.
                Assert.True(second.WaitForExit(20000));
                Assert.Equal(0, second.ExitCode);
                Assert.False(first.HasExited);
            }
            finally
            {
                foreach (Process p in new[] { first, second })
                    if (p != null && !p.HasExited) p.Kill();
                Directory.Delete(launcherFolder, true);
            }
        }

        private static Process Start(string launcher, string folder)
        {
            // The exe path is quoted, so a folder with spaces stays one argument to the runtime.
            ProcessStartInfo startInfo = new ProcessStartInfo(launcher, "\"" + Path.Combine(folder, "TalraBex.exe") + "\"");
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = folder;
            // MONO_IOMAP=all has Mono map Windows-style paths, with backslashes and case
            // differences, onto the file system.
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(startInfo);
        }
    }
}
