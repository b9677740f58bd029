// Stand-in for the outside TIGERLib OCR engine: it hands the page on to Debian's tesseract (hOCR
// with character boxes) and returns the character records that TalraBex's clsTextFormat reads.
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace TIGERLib
{
    public class OcrEngine
    {
        public const char TOK_CHARPARAM = (char)0x1;
        public const char TOK_CHARLINE = (char)0x2;

        private static readonly Regex HocrSpan = new Regex(
            "<span class='(ocr_line|ocr_header|ocr_caption|ocr_textfloat|ocrx_word|ocrx_cinfo)'[^>]*?title=(['\"])(.*?)\\2[^>]*>([^<]*)");
        private static readonly Regex Box = new Regex("(?:bbox|x_bboxes) (-?\\d+) (-?\\d+) (-?\\d+) (-?\\d+)");
        private static readonly Regex XSize = new Regex("x_size ([0-9.]+)");

        /// <summary>
        /// Recognizes the image file. The answer is the record count on a first line, then one
        /// record a character, "c,left,top,right,bottom,fontHeight,fontAttribs,fontNumber" joined
        /// by TOK_CHARPARAM with 1-based inclusive coordinates, a ' ' record after each word and a
        /// TOK_CHARLINE record after each line, every record ended by '\r'. When tesseract can't
        /// be run or finds nothing, the answer is "".
        /// </summary>
        public string Recognize(string imageFile)
        {
            return RecordsFromHocr(RunTesseract(imageFile));
        }

        private static string RunTesseract(string imageFile)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("tesseract",
                "\"" + imageFile + "\" stdout -c hocr_char_boxes=1 hocr");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.StandardOutputEncoding = Encoding.UTF8;
            try
            {
                using (Process tesseract = Process.Start(startInfo))
                {
                    tesseract.ErrorDataReceived += delegate { };
                    tesseract.BeginErrorReadLine();
                    string hocr = tesseract.StandardOutput.ReadToEnd();
                    tesseract.WaitForExit();
                    return tesseract.ExitCode == 0 ? hocr : "";
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return "";
            }
        }

        private static string RecordsFromHocr(string hocr)
        {
            List<string> records = new List<string>();
            string lineBox = null;
            string wordBox = null;
            int fontHeight = 0;

            foreach (Match span in HocrSpan.Matches(hocr))
            {
                string kind = span.Groups[1].Value;
                string title = span.Groups[3].Value;
                if (kind == "ocrx_cinfo")
                {
                    string text = WebUtility.HtmlDecode(span.Groups[4].Value);
                    if (text.Length == 0 || char.IsWhiteSpace(text[0])) continue;
                    records.Add(Record(text[0], Record1Based(title), fontHeight));
                    continue;
                }

                // A word ends where the next word or line starts, a line where the next line does.
                if (wordBox != null) records.Add(Record(' ', wordBox, 0));
                wordBox = null;
                if (kind == "ocrx_word")
                {
                    wordBox = Record1Based(title);
                    continue;
                }
                if (lineBox != null) records.Add(Record(TOK_CHARLINE, lineBox, 0));
                lineBox = Record1Based(title);
                Match size = XSize.Match(title);
                fontHeight = size.Success ? (int)double.Parse(size.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
            }
            if (wordBox != null) records.Add(Record(' ', wordBox, 0));
            if (lineBox != null) records.Add(Record(TOK_CHARLINE, lineBox, 0));

            if (records.Count == 0) return "";
            return records.Count.ToString(CultureInfo.InvariantCulture) + "\r" + string.Concat(records);
        }

        /// <summary>
        /// hOCR boxes are 0-based with the right and bottom edges outside the box; the records
        /// are 1-based with both edges inside, so only the left and top move.
        /// </summary>
        private static string Record1Based(string title)
        {
            Match box = Box.Match(title);
            if (!box.Success) return string.Join(TOK_CHARPARAM.ToString(), 0, 0, 0, 0);
            return string.Join(TOK_CHARPARAM.ToString(), int.Parse(box.Groups[1].Value) + 1,
                               int.Parse(box.Groups[2].Value) + 1, box.Groups[3].Value, box.Groups[4].Value);
        }

        private static string Record(char c, string box, int fontHeight)
        {
            return string.Join(TOK_CHARPARAM.ToString(), c, box, fontHeight, 0, 0) + "\r";
        }
    }
}
