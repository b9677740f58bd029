// Stand-in for the outside RTF library: only the RTFBuilder members TalraBex calls.
using System.Globalization;
using System.Text;

namespace RTF
{
    /// <summary>
    /// Builds one RTF document: a one-font table, paper size, page margins, a font size in
    /// half-points and plain text, where each line break becomes a paragraph.
    /// </summary>
    public class RTFBuilder
    {
        private string fontName;
        private string fontFamily;
        private float halfPoints;
        private int paperWidth;
        private int paperHeight;
        private int marginLeft;
        private int marginRight;
        private int marginTop;
        private int marginBottom;
        private readonly StringBuilder text = new StringBuilder();

        public RTFBuilder(string fontName, float fontSize, string fontFamily)
        {
            Font(fontName, fontFamily);
            FontSize(fontSize);
        }

        public void Font(string name, string family)
        {
            fontName = name;
            fontFamily = family;
        }

        /// <summary>
        /// The size is in half-points, as RTF's \fs counts it.
        /// </summary>
        public void FontSize(float size)
        {
            halfPoints = size;
        }

        /// <summary>
        /// Width and height in twips.
        /// </summary>
        public void PaperSize(int width, int height)
        {
            paperWidth = width;
            paperHeight = height;
        }

        /// <summary>
        /// Margins in twips.
        /// </summary>
        public void PageMargins(int left, int right, int top, int bottom)
        {
            marginLeft = left;
            marginRight = right;
            marginTop = top;
            marginBottom = bottom;
        }

        public void Append(string value)
        {
            foreach (char c in value.Replace("\r\n", "\n"))
            {
                if (c == '\n') text.Append("\\par\r\n");
                else if (c == '\\' || c == '{' || c == '}') text.Append('\\').Append(c);
                else if (c > 127) text.Append("\\u").Append((int)(short)c).Append('?');
                else text.Append(c);
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{{\\rtf1\\ansi\\deff0{{\\fonttbl{{\\f0\\{0} {1};}}}}\r\n" +
                "\\paperw{2}\\paperh{3}\\margl{4}\\margr{5}\\margt{6}\\margb{7}\r\n" +
                "\\pard\\plain\\f0\\fs{8} {9}}}",
                fontFamily, fontName, paperWidth, paperHeight, marginLeft, marginRight, marginTop,
                marginBottom, (int)halfPoints, text);
        }
    }
}
