using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TalraBex.Tests
{
    public class DiagnosticsTests
    {
        /// <summary>
        /// The rule is the last of Boxes, so it is also the last colour BoxColors gives.
        /// </summary>
        private static readonly Rectangle Rule = new Rectangle(100, 300, 600, 3);
        // Two words on a line, a fragment far to their right and a rule below.
        private static readonly Rectangle[] Boxes = Page.Join(
            Page.Row(100, 100, 20, 30, 5, 5, 33, 5, 5),
            Page.Row(600, 100, 20, 30, 5),
            new[] { Rule });

        private static frmDiagnostics Open()
        {
            frmDiagnostics form = new frmDiagnostics(Page.Save(Page.Make(800, 400, Boxes), "diagnostics"));
            // PerformClick fires only on a control that can be selected, and that needs a shown
            // form.
            form.Show();
            Click(form, "btnProcess");
            return form;
        }

        private static void Click(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true)[0]).PerformClick();
        }

        private static Color[] BoxColors(frmDiagnostics form)
        {
            Bitmap shown = (Bitmap)((PictureBox)form.Controls.Find("pictureImage", true)[0]).Image;
            // One pixel in from each box's corner lies inside every box, even the 3 high rule.
            return Boxes.Select(b => shown.GetPixel(b.X + 1, b.Y + 1)).ToArray();
        }

        [Fact]
        public void ColorObjectsWithOnlyHLineTickedPaintsOnlyTheRule()
        {
            using (frmDiagnostics form = Open())
            {
                ((CheckBox)form.Controls.Find("ckHLine", true)[0]).Checked = true;
                Click(form, "btnObjects");

                Color[] colors = BoxColors(form);
                // Every box but the rule keeps the page's black.
                Assert.All(colors.Take(colors.Length - 1), c => Assert.Equal(Color.Black.ToArgb(), c.ToArgb()));
                Assert.NotEqual(Color.Black.ToArgb(), colors.Last().ToArgb());

                Click(form, "btnObjectsClear");
                // After clearing, the test expects white at every sampled box pixel.
                Assert.All(BoxColors(form), c => Assert.Equal(Color.White.ToArgb(), c.ToArgb()));
            }
        }

        [Fact]
        public void WordsFragmentsAndLinesEachTakeOneColourOfTheirOwn()
        {
            using (frmDiagnostics form = Open())
            {
                Click(form, "btnWords");
                Color[] words = BoxColors(form);
                Click(form, "btnLineFrags");
                Color[] frags = BoxColors(form);
                Click(form, "btnLines");
                Color[] lines = BoxColors(form);

                // Boxes 0-2 and 3-5 are the two words, 6-7 the far fragment.
                Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 3, 3 }, Groups(words.Take(8)));
                // Take(8) leaves out the rule, which is Boxes[8].
                Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 2, 2 }, Groups(frags.Take(8)));
                Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, 1 }, Groups(lines.Take(8)));
            }
        }

        /// <summary>
        /// Numbers each colour by its first appearance, so equal numbers mean equal colours.
        /// </summary>
        private static int[] Groups(IEnumerable<Color> colors)
        {
            List<int> seen = new List<int>();
            return colors.Select(c =>
            {
                if (!seen.Contains(c.ToArgb())) seen.Add(c.ToArgb());
                return seen.IndexOf(c.ToArgb()) + 1;
            }).ToArray();
        }
    }
}
