using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TalraBex.Tests
{
    /// <summary>
    /// Recent images, window place and the settings store, all kept in the program's user settings.
    /// </summary>
    public class SettingsTests
    {
        public SettingsTests()
        {
            // xUnit makes a new instance for each test, so every test starts with no recent
            // images. With false, a missing key throws nothing.
            Application.UserAppDataRegistry.DeleteSubKeyTree("MRU", false);
        }

        private static string NewFile(string name)
        {
            string file = Path.Combine(Path.GetTempPath(), "talrabex-" + Guid.NewGuid().ToString("N") + "-" + name);
            File.WriteAllText(file, name);
            return file;
        }

        private static MRU LoadedMru()
        {
            MRU mru = new MRU(delegate { });
            mru.Load();
            return mru;
        }

        [Fact]
        public void RecentImagesSurviveARestartNewestFirstAndOpenWhenClicked()
        {
            // The files must exist, since missing files drop out of the recent menu.
            string older = Page.Save(Page.Make(200, 100), "older");
            string newer = Page.Save(Page.Make(200, 100), "newer");
            using (frmMain first = new frmMain())
            {
                first.OpenImage(older);
                first.OpenImage(newer);
            }

            using (frmMain second = new frmMain())
            {
                ToolStripMenuItem recent = Page.Field<ToolStripMenuItem>(second, "mnuRecentImages");
                // Each item carries its number as an accelerator, newest first.
                Assert.Equal(new[] { "&1 " + newer, "&2 " + older },
                             recent.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));

                // Clicking opens that image, which moves it to the top of the stored list.
                recent.DropDownItems[1].PerformClick();

                Assert.Equal("TalraBex - " + older, second.Text);
                Assert.Equal(older, LoadedMru().Items[0]);
            }
        }

        [Fact]
        public void AReopenedFileMovesToTheTopOnceAndTheListKeepsItsBound()
        {
            MRU mru = LoadedMru();
            // These paths need not exist: Insert keeps them, and only UpdateMRUMenu drops missing
            // files.
            string[] files = Enumerable.Range(1, 5).Select(i => "/images/page" + i + ".png").ToArray();
            mru.MaxItems = 4;
            foreach (string file in files) mru.Insert(file);
            // With a bound of 4, the oldest, files[0], falls out.
            Assert.Equal(new[] { files[4], files[3], files[2], files[1] }, mru.Items);

            // Each insert first trims the list to one under the bound.
            mru.Insert(files[2]);
            // Trimmed to 3 the list is 5, 4, 3; page3 then moves to the top once, giving 3, 5, 4.
            Assert.Equal(new[] { files[2], files[4], files[3] }, mru.Items);
            // A freshly loaded list matches, so each insert is already stored.
            Assert.Equal(mru.Items, LoadedMru().Items);
        }

        [Fact]
        public void MissingFilesDropOutOfTheMenu()
        {
            MRU mru = LoadedMru();
            string kept = NewFile("kept.png");
            mru.Insert("/no/such/image.png");
            mru.Insert(kept);
            ToolStripMenuItem menu = new ToolStripMenuItem();

            mru.UpdateMRUMenu(menu);

            Assert.Equal(new[] { "&1 " + kept }, menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal(new[] { kept }, mru.Items);
        }

        [Fact]
        public void WindowBoundsSavedOnCloseComeBackOnTheNextLoad()
        {
            Rectangle bounds = new Rectangle(130, 90, 520, 410);
            using (Form first = new Form())
            {
                // The appSettings object is not kept; only its hooks on the form make the test
                // pass.
                new appSettings(first);
                first.Show();
                // The bounds are set after Show, so a place restored on showing can't overwrite
                // them before Close saves them.
                first.Bounds = bounds;
                first.Close();
            }

            using (Form second = new Form())
            {
                new appSettings(second);
                second.Show();
                Assert.Equal(bounds, second.Bounds);
            }
        }

        [Fact]
        public void TheSettingsStoreKeepsValuesAndGivesDefaultsForMissingOnes()
        {
            clsRegistry registry = new clsRegistry();
            registry.SetKey("TestText", "kept");
            registry.SetKey("TestNumber", 42);

            // New instances read the values back, so they come from the store, not from the first
            // object.
            Assert.Equal("kept", new clsRegistry().GetKey("TestText", ""));
            Assert.Equal(42, new clsRegistry().GetKey("TestNumber", 0));
            // A missing key gives back the default passed in.
            Assert.Equal("none", registry.GetKey("NoSuchText", "none"));
            Assert.Equal(7, registry.GetKey("NoSuchNumber", 7));
        }
    }
}
