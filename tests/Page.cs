using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace TalraBex.Tests
{
    /// <summary>
    /// Made pages for the tests: black boxes on a white 300 dpi page, and a private-field reader.
    /// </summary>
    static class Page
    {
        public static Bitmap Make(int width, int height, params Rectangle[] boxes)
        {
            Bitmap page = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            page.SetResolution(300, 300);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                foreach (Rectangle box in boxes) g.FillRectangle(Brushes.Black, box);
            }
            return page;
        }

        /// <summary>
        /// count boxes w wide and h high in a row from (x, y), with the given gaps between them
        /// (a gap is the next box's left less this box's right, as the analyzer measures it).
        /// </summary>
        public static Rectangle[] Row(int x, int y, int w, int h, params int[] gaps)
        {
            Rectangle[] boxes = new Rectangle[gaps.Length + 1];
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i] = new Rectangle(x, y, w, h);
                if (i < gaps.Length) x += w - 1 + gaps[i];
            }
            return boxes;
        }

        public static Rectangle[] Join(params Rectangle[][] parts)
        {
            int n = 0;
            foreach (Rectangle[] p in parts) n += p.Length;
            Rectangle[] all = new Rectangle[n];
            n = 0;
            foreach (Rectangle[] p in parts) { p.CopyTo(all, n); n += p.Length; }
            return all;
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static string Save(Bitmap page, string name)
        {
            string file = Path.Combine(Path.GetTempPath(), "talrabex-" + Guid.NewGuid().ToString("N") + "-" + name + ".png");
            page.Save(file, ImageFormat.Png);
            return file;
        }
    }
}
