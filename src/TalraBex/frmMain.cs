using System;
using System.Drawing;
using System.Windows.Forms;
using TalraBex.HelperDlls;

namespace TalraBex
{
    partial class frmMain : Form
    {
        private appSettings settings;
        private string imageFile;

        public frmMain()
        {
            InitializeComponent();

            // Built after InitializeComponent and before the form loads, so PersistWindowState can
            // hook this form's Load and the recent menu can be filled.
            settings = new appSettings(this);
            settings.SetMruClickEvent(new EventHandler(mnuRecentImage_Click));
            // Also drops entries whose files are gone.
            settings.MRUs.UpdateMRUMenu(mnuRecentImages);
        }

        /// <summary>
        /// Recognizes the page through the OCR engine and shows its text, laid out as on the page,
        /// as RTF.
        /// </summary>
        public void OpenImage(string fileName)
        {
            // A Bitmap keeps its file locked until disposed; the using frees it once the text is
            // built.
            using (Bitmap bmp = new Bitmap(fileName))
            {
                string chars = new TIGERLib.OcrEngine().Recognize(fileName);
                string rtf = new clsTextFormat().FormatTextRtf(this, chars, bmp);
                // A null or empty result clears the box rather than showing the previous page's
                // text.
                if (rtf != null && rtf != "")
                    rtbText.Rtf = rtf;
                else
                    rtbText.Clear();
            }

            // Reached only if recognition did not throw. A failed open keeps the earlier image,
            // title and recent list.
            imageFile = fileName;
            Text = "TalraBex - " + fileName;
            mnuDiagnostics.Enabled = true;
            settings.MRUs.Insert(fileName);
            settings.MRUs.UpdateMRUMenu(mnuRecentImages);
        }

        private void mnuOpenImage_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Open Image";
                dlg.Filter = "Images|*.png;*.tif;*.tiff;*.bmp;*.jpg;*.jpeg;*.gif|All files|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    OpenImage(dlg.FileName);
            }
        }

        private void mnuRecentImage_Click(object sender, EventArgs e)
        {
            // Tag holds the full path set by UpdateMRUMenu.
            OpenImage((string)((ToolStripMenuItem)sender).Tag);
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void mnuDiagnostics_Click(object sender, EventArgs e)
        {
            new frmDiagnostics(imageFile).Show(this);
        }

        private void mnuTools_Click(object sender, EventArgs e)
        {
            new MeTools().Run();
        }
    }
}
