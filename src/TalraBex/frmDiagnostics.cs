using System;
using System.Windows.Forms;

namespace TalraBex
{
    partial class frmDiagnostics : Form
    {
        public frmDiagnostics()
        {
            // Creates every control field; code that touches those fields must come after this
            // call, because until then they are still null.
            InitializeComponent();
        }

        private void btnProcess_Click(object sender, EventArgs e)
        {

        }

        private void btnRecognize_Click(object sender, EventArgs e)
        {

        }

        private void btnObjects_Click(object sender, EventArgs e)
        {

        }

        private void btnObjectsClear_Click(object sender, EventArgs e)
        {

        }

        private void btnWords_Click(object sender, EventArgs e)
        {

        }

        private void btnLineFrags_Click(object sender, EventArgs e)
        {

        }

        private void btnLines_Click(object sender, EventArgs e)
        {

        }

        public void ShowObjects(bool PaintAllWhite)
        {
        }
    }
}
