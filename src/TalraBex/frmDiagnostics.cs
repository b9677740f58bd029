/*
 * Shows one image file and lets the user run analysis steps on it from buttons. Process Image
 * builds a BitmapAnalyzer over the loaded bitmap and runs Analyze. The colouring buttons and
 * ShowObjects then have that analyzer paint, and show its Bitmap; they do nothing until the
 * analyzer exists. Recognize Image runs the OCR engine on the file path itself and shows the
 * formatted text in a message box.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TalraBex
{
    partial class frmDiagnostics : Form
    {
        private string imageFile;
        private Bitmap bitmap;
        /// <summary>
        /// Stays null until Process Image is clicked; each later click replaces it with a fresh
        /// analyzer.
        /// </summary>
        private BitmapAnalyzer analyzer;

        public frmDiagnostics()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so labelImageName and pictureImage
        /// exist before they are set here.
        /// </summary>
        public frmDiagnostics(string imageFileName) : this()
        {
            imageFile = imageFileName;
            bitmap = new Bitmap(imageFile);
            labelImageName.Text = Path.GetFileName(imageFile);
            pictureImage.Image = bitmap;
        }

        private void btnProcess_Click(object sender, EventArgs e)
        {
            StepName.Text = "Analyzing image";
            // Repaints the label now, because the synchronous work that follows blocks the UI
            // thread until it returns.
            StepName.Refresh();
            analyzer = new BitmapAnalyzer(bitmap);
            analyzer.Analyze();
            StepName.Text = "Ready";
            ShowImage();
        }

        private void btnRecognize_Click(object sender, EventArgs e)
        {
            StepName.Text = "Recognizing image";
            StepName.Refresh();
            // Reads the file from disk rather than the in-memory bitmap, so this works without
            // Process Image.
            string chars = new TIGERLib.OcrEngine().Recognize(imageFile);
            // The resolution is truncated to an int, e.g. 299.9 dpi becomes 299.
            string text = new clsTextFormat().FormatTextPlain(this, chars, (int)bitmap.HorizontalResolution);
            StepName.Text = "Ready";
            MessageBox.Show(this, text, "Recognize Image");
        }

        private void btnObjects_Click(object sender, EventArgs e)
        {
            ShowObjects(false);
        }

        private void btnObjectsClear_Click(object sender, EventArgs e)
        {
            ShowObjects(true);
        }

        private void btnWords_Click(object sender, EventArgs e)
        {
            if (analyzer == null) return;
            analyzer.WordsColor();
            ShowImage();
        }

        private void btnLineFrags_Click(object sender, EventArgs e)
        {
            if (analyzer == null) return;
            analyzer.LineFragsColor();
            ShowImage();
        }

        private void btnLines_Click(object sender, EventArgs e)
        {
            if (analyzer == null) return;
            analyzer.LinesColor();
            ShowImage();
        }

        /// <summary>
        /// Paints the shapes of the ticked types, each in a colour of its own, or every shape
        /// white, and shows the image again. Runs only after Process Image.
        /// </summary>
        public void ShowObjects(bool PaintAllWhite)
        {
            if (analyzer == null) return;
            // All flags must be copied before ObjectsColor, which reads them while painting.
            analyzer.objShowAll = ckAll.Checked;
            analyzer.objNoiseShow = ckNoise.Checked;
            analyzer.objGraphicsShow = ckGraphics.Checked;
            analyzer.objVlineShow = ckVLine.Checked;
            analyzer.objHLineShow = ckHLine.Checked;
            analyzer.objBoxShow = ckBox.Checked;
            analyzer.objSmallTextShow = ckSmallText.Checked;
            analyzer.objRegTextShow = ckRegularText.Checked;
            analyzer.objText2XShow = ck2XText.Checked;
            analyzer.objText3XShow = ck3XText.Checked;
            analyzer.objText4XShow = ck4XText.Checked;
            analyzer.objText5XShow = ck5XText.Checked;
            analyzer.ObjIssueOverlapShow = ckIssueOverlap.Checked;
            analyzer.ObjectsColor(PaintAllWhite);
            ShowImage();
        }

        /// <summary>
        /// Callers must check that analyzer is not null first.
        /// </summary>
        private void ShowImage()
        {
            pictureImage.Image = analyzer.Bitmap;
            pictureImage.Refresh();
        }
    }
}
