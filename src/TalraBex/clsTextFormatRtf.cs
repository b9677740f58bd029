/*
 * Turns a text stream of recognized characters with pixel boxes into RTF whose spacing and blank
 * lines imitate the scanned page layout. FormatText sets the format options, LoadResults parses
 * the records into Results, and FormatResults groups characters into words and lines, then
 * measures them in a screen device context. The words and lines are rebuilt as space-padded text.
 * FormatResults owns the GDI font session: InitFont opens it at the start and CloseFont releases
 * it before any return. If the widest rendered line does not fit the page, the layout is redone at
 * a smaller horizontal scale, and from the second retry on at a smaller font. ScaleX and the
 * font-name and size fields persist on the instance between calls.
 */
using System;

#region using

using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using ESCommon;
using RTF;


#endregion using

namespace TalraBex
{
    internal class clsTextFormatRtf
    {
        public const int gMAXSHORT  =  32767;
        /// <summary>
        /// These serve as start values for the running minimum and maximum scans, so the first real
        /// coordinate always replaces them.
        /// </summary>
        public const int gMAXLONG   =  2147483647;
        public const int gMINLONG   = -2147483647;

        /// <summary>
        /// TOK_CHARPARAM separates the fields inside one input record. A recognized character equal
        /// to TOK_CHARLINE marks the end of a text line in the item stream.
        /// </summary>
        public const char TOK_CHARPARAM = (char)1;
        public const char TOK_CHARLINE  = (char)2;

        /// <summary>
        /// Records in the text passed to LoadResults are split on this character alone.
        /// </summary>
        public const char   CHAR_CR     =  (char)13;    // Carriage Return
        public const char   CHAR_SPACE  =  (char)32;    // Space 
        public const string CHAR_CRLF   =  "\r\n";      // Carriage Return & Line feed


        // =================================================
        // Dll Functions                                                                             
        // =================================================
        [DllImport("gdi32.dll")]
        private static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        /// <summary>
        /// Used to delete the font handle that SelectObject hands back, once it is no longer
        /// selected.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int DeleteObject(IntPtr hObject);

        /// <summary>
        /// Fills one ABCFLOAT with the A (leading bearing), B (glyph width) and C (trailing
        /// bearing) of the font selected into hdc, in logical units.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int GetCharABCWidthsFloatA(IntPtr hdc, int iFirstChar, int iLastChar, ref ABCFLOAT lpABCF);

        [DllImport("gdi32.dll")]
        private static extern int GetTextExtentExPointA(IntPtr hdc, string lpszStr, int cchString, int nMaxExtent, ref int lpnFit, ref int alpDx, ref SIZE lpSize);

        /// <summary>
        /// This overload passes IntPtr.Zero for the per-character extent array. Only the count of
        /// characters that fit within nMaxExtent is wanted.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int GetTextExtentExPointA(IntPtr hdc, string lpszStr, int cchString, int nMaxExtent, ref int lpnFit, IntPtr alpDx, ref SIZE lpSize);

        /// <summary>
        /// Returns the width and height of the whole string in the selected font. The layout reads
        /// both cx and cy from it.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int GetTextExtentPoint32A(IntPtr hdc, string lpsz, int cbString, ref SIZE lpSize);

        // =================================================
        // Structures                                                                             
        // =================================================
        public struct ABCFLOAT
        {
            /// <summary>
            /// abcfB of zero doubles as the "not yet cached" marker in the abc array.
            /// </summary>
            public float abcfA;
            public float abcfB;
            public float abcfC;
        }

        public struct FORMATINFO
        {
            public string FontName;
            public float FontSize;
            public bool FontBold;
            public bool FontItalic;
            public bool FormatText;
            public bool CollapseY;
            public bool LeftMargin;
            /// <summary>
            /// MinXSpaceFac and MinYSpaceFac scale the space width and height into the gap
            /// thresholds that decide extra padding and blank lines.
            /// </summary>
            public float MinXSpaceFac;
            public float MinYSpaceFac;
        }

        /// <summary>
        /// width, height and their Twips forms describe the line's box in bitmap pixels. The
        /// n-prefixed forms describe the rendered text's extent in screen pixels.
        /// </summary>
        public struct LINEINFO
        {
            public string Text;
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
            public int width;
            public int height;
            public int nwidth;
            public int nheight;
            public int widthTwips;
            public int heightTwips;
            public int nwidthTwips;
            public int nheightTwips;
            public bool excludeLine;
        }

        public struct SIZE
        {
            public int cx;
            public int cy;
        }

        /// <summary>
        /// Hdr.NumItems is first the count from the input header and, after parsing, the count of
        /// items actually stored.
        /// </summary>
        public struct TOCRRESULTS
        {
            public TOCRRESULTSHEADER Hdr;

            // Required Parameters
            public TOCRRESULTSITEM[] Item;
        }

        public struct TOCRRESULTSHEADER
        {
            public int StructId;
            public int XPixelsPerInch;
            public int YPixelsPerInch;
            public int NumItems;
            public float MeanConfidence;
        }

        public struct TOCRRESULTSITEM
        {
            public short StructId;
            public short OCRCha;
            public float Confidence;
            /// <summary>
            /// XPos and YPos are zero-based top-left corners in bitmap pixels. XDim and YDim are
            /// the box extents, so the last covered column is XPos + XDim - 1.
            /// </summary>
            public short XPos;
            public short YPos;
            public short XDim;
            public short YDim;
        }

        public struct WORDINFO
        {
            public string Text;
            public int LineNo;
            /// <summary>
            /// Index in Results.Item of the word's first character. The word's characters are
            /// contiguous from here, one item per character of Text.
            /// </summary>
            public int ResultsInd;
            /// <summary>
            /// MinX to MaxY is the inclusive bounding box of the word's characters. After margin
            /// subtraction X is relative to the leftmost character on the page.
            /// </summary>
            public int MinX;
            public int MaxX;
            public int MinY;
            public int MaxY;
            public ABCFLOAT abc;
            public bool excludeWord;
        }

        /*****************************************************************************************
        Globals
        ******************************************************************************************/
        private TOCRRESULTS Results;
        /// <summary>
        /// Holds the formatted text, then the final RTF string, which FormatText returns.
        /// </summary>
        private string gTextOut;
        private FORMATINFO FI;
        private Form Frm;
        /// <summary>
        /// Rebuilt per text line during layout. Entries start at index 1 because countLI is
        /// incremented before each store.
        /// </summary>
        private LINEINFO[] LI;
        private WORDINFO[] WI;
        /// <summary>
        /// Per-pass cache of character widths, indexed by the low byte of the character code.
        /// </summary>
        private ABCFLOAT[] abc;
        private int countLI;
        private int MinLineHt;
        /// <summary>
        /// Page extents from the character positions. MinPageX becomes the left margin subtracted
        /// from word X coordinates.
        /// </summary>
        private int MinPageX;
        private int MinPageY;
        private int MaxPageX;
        private int MaxPageY;
        /// <summary>
        /// Bitmap width in twips, times PageWidthTwipsScale. It is the target the widest rendered
        /// line is compared against.
        /// </summary>
        private int PageWidthTwips;  // used
        private string FontName;
        private int FontSize;

        /// <summary>
        /// Mean of the sixth field of every parsed record. It keeps its previous value, starting at
        /// 12, when no record is parsed.
        /// </summary>
        private float AvgFont;
        private float AvgFontCount;

        private float LineHeightScale;
        /// <summary>
        /// Multiplies the screen-to-bitmap ratio for horizontal positions. A re-layout overwrites
        /// it with the page scale, and the new value stays for later calls.
        /// </summary>
        private float ScaleX;
        private float ScaleY;
        private float PageWidthTwipsScale;

        /// <summary>
        /// DPI of the form's screen surface, read in InitFont. Rendered widths are converted to
        /// twips with it.
        /// </summary>
        private int docDpiX;
        private int docDpiY;

        private int charfontSize;
        private Font charFont;
        private IntPtr charoldfnt = new IntPtr();
        /// <summary>
        /// Device context taken from charg in InitFont and held until CloseFont. Every GDI
        /// measuring call uses this handle and its selected font.
        /// </summary>
        private IntPtr charhdc = new IntPtr();
        private Graphics charg;

        /*****************************************************************************************
        Constructor
        ******************************************************************************************/
        public clsTextFormatRtf()
        {
            LI = null;
            WI = null;
            abc = null;
            countLI = 0;
            MinLineHt = 0;
            MinPageX = 0;
            MinPageY = 0;
            MaxPageX = 0;
            MaxPageY = 0;
            PageWidthTwips = 0;
            FontName = "Courier New";
            FontSize = 10;
            AvgFont = 12;
            AvgFontCount = 0;
            LineHeightScale = 1.0f;
            ScaleX = 1.0f;
            // Vertical positions map at 90% of the plain screen-to-bitmap DPI ratio, which
            // tightens blank-line counts.
            ScaleY = 0.9f;
            PageWidthTwipsScale = 1.0f;
            charfontSize = 0;
            charg = null;
        }

        /*****************************************************************************************
        FormatText
        *****************************************************************************************/
        public string FormatText(Form frm, string chars, Bitmap Bmp, int AvgLineHeight, bool collapseMargins = false)
        {
            // Only the horizontal resolution is used here, for both the page width and the margin
            // conversion.
            int pixPerInch = (int)Bmp.HorizontalResolution;

            PixelConverter pixConv = new PixelConverter(pixPerInch);

            // Example: with PageWidthTwipsScale at 1.0, the bitmap width in twips is the full
            // target width for the widest rendered line.
            PageWidthTwips = pixConv.ToTwips(Bmp.Width);
            PageWidthTwips = (int)(PageWidthTwips * PageWidthTwipsScale);

            Frm = frm;
            gTextOut = "";            

            FI.FormatText = true;

            // Both branches turn the left margin off, so word X positions are always taken
            // relative to the leftmost character. Only vertical collapsing depends on the flag.
            if (collapseMargins)
            {
                FI.LeftMargin = false;
                FI.CollapseY = true;
            }
            else
            {
                FI.LeftMargin = false;
                FI.CollapseY = false;
            }

            FI.MinXSpaceFac = 1.6f;
            FI.MinYSpaceFac = 1.5f;

            // Empty input makes LoadResults return false, and an empty string is returned with no
            // RTF wrapper.
            if (LoadResults(chars))
            {
                // The builder starts from the instance font fields. Later calls set the font
                // actually used for measuring.
                RTFBuilder rtf = new RTFBuilder(FontName, FontSize * 2, "fnil");

                // This must run before the charFont reads below, because FormatResults calls
                // InitFont, which creates charFont.
                gTextOut = FormatResults(frm, Bmp, AvgLineHeight);

                float leftMargin = MinPageX;
                float topMargin = MinPageY;
                // The values taken from the page minimums are overwritten, so both margins are
                // always 75 bitmap pixels, converted at the bitmap's horizontal resolution.
                leftMargin = 75;
                topMargin = 75;

                // Paper size is the full bitmap in twips, so the RTF page has the scanned page's
                // dimensions.
                rtf.PaperSize(pixConv.ToTwips(Bmp.Width), pixConv.ToTwips(Bmp.Height));
                rtf.PageMargins(pixConv.ToTwips((int)leftMargin), pixConv.ToTwips((int)topMargin), 0, 0);
                // Name and size come from charFont, so any font reduction made during re-layout is
                // written to the document.
                rtf.Font(charFont.Name, "fnil");
                rtf.FontSize(charFont.Size * 2);
                rtf.Append(gTextOut);
                gTextOut = rtf.ToString();
            }

            return gTextOut;
        }

        /*****************************************************************************************
        LoadResults
        *****************************************************************************************/
        public bool LoadResults(string chars)
        {
            // Expected input: one header record holding the item count, then one record per
            // character with TOK_CHARPARAM-separated fields. Field 0 is the character, 1 and 2 are
            // one-based left and top, 3 and 4 are right and bottom, and 6 is a font value.
            bool res = false;
            int item = 0;
            float fontTotal = 0;

            // -1 marks that the header has not yet been read, so the first record is parsed as the
            // count.
            Results.Hdr.NumItems = -1;
            AvgFontCount = 0;
            if (chars != "")
            {
                // Splitting on CR alone means any LF after it stays at the start of the next
                // record.
                string[] records = chars.Split(CHAR_CR);

                foreach (string record in records)
                {
                    if (Results.Hdr.NumItems == -1)
                    {
                        // A non-numeric header makes Convert.ToInt32 throw. More data records than
                        // this count overrun the array.
                        Results.Hdr.NumItems = Convert.ToInt32(record);
                        Results.Item = new TOCRRESULTSITEM[Results.Hdr.NumItems];
                    }
                    else
                    {
                        string[] fields = record.Split(TOK_CHARPARAM);
                        // Records with an empty first field, such as the empty piece after a final
                        // CR, are skipped and not counted.
                        if (fields[0] != "")
                        {
                            Results.Item[item].OCRCha = (short)fields[0][0];
                            // Example: fields "A", 10, 20, 15, 30 give XPos 9, YPos 19, XDim 15 -
                            // 9 = 6 and YDim 30 - 19 = 11.
                            Results.Item[item].XPos = (short)(Convert.ToInt32(fields[1]) - 1);
                            Results.Item[item].YPos = (short)(Convert.ToInt32(fields[2]) - 1);
                            Results.Item[item].XDim = (short)(Convert.ToInt32(fields[3]) - Results.Item[item].XPos);
                            Results.Item[item].YDim = (short)(Convert.ToInt32(fields[4]) - Results.Item[item].YPos);
                            // Field 6 is summed for the AvgFont mean. Field 5 is not read.
                            fontTotal += Convert.ToInt32(fields[6]);
                            AvgFontCount++;
                            item++;
                        }
                    }
                }
                // NumItems now holds the records actually stored, which can be lower than the
                // header count when records were skipped.
                Results.Hdr.NumItems = item;
                res = true;
            }

            // Guards the division. With no parsed records AvgFont is left unchanged.
            if (AvgFontCount > 0)
                AvgFont = fontTotal / AvgFontCount;

            return res;
        }

        /*****************************************************************************************
        FormatResults
        *****************************************************************************************/
        public string FormatResults(Form frm, Bitmap Bmp, int AvgLineHeight)
        {
            // Runs in the GDI session opened by InitFont below. The while loop is a retry loop:
            // each pass either returns the text or continues to lay out again at a new scale and
            // font.
            char thisCh = ' ';
            byte byteCh = 0;
            int index = 0;
            int bad = 0;
            int lenf = 0;
            int WiiC = 0;
            int LIiC = 0;
            int lnNo = 0;
            SIZE csz = new SIZE();
            float avgWi = 0.0f;
            float avgLi = 0.0f;
            int fit = 0;
            int nFit = 0;
            int gap = 0;
            float MinGapX = 0;
            float MinGapY = 0;
            string pStr = null;
            int MaxGapX = 0;
            string newWord = "";
            bool sameLine = false;
            bool writeoutput = false;
            bool badWord = false;
            int MaxX = 0;
            int lineTop = 0;
            int lineBottom = 0;
            int heightSamples = 0;
            int LineLeft = 0;
            int LineTop = 0;
            int LineRight = 0;
            int LineBottom = 0;
            int LineWidth = 0;
            int LineHeight = 0;
            float badWords = 0;
            float totWords = 0;
            float LineRatio = 0;
            int nwidth = 0;
            int dpi = (int)Bmp.HorizontalResolution;
            int dpiv = (int)Bmp.VerticalResolution;
            int measuredWords = 0;
            float MinPageWidth = 0;
            float spaceWidth = 0;
            float spaceHeight = 0;
            float pageScale = 0;
            int firstLargerFontSize = 0;

            // Opens the device context and selects the font. Every return path below calls
            // CloseFont to release them.
            InitFont();
            // Create Pad
            string pad = new string(' ', 1000);


            // Set Res in Results
            int pixPerMetre = (int)(((float)dpi / (float)2.54) * (float)100.0);
            // These header fields receive the pixels-per-metre value. For 300 dpi that is (300 /
            // 2.54) * 100 = 11811.02, stored as 11811.
            Results.Hdr.YPixelsPerInch = pixPerMetre;
            Results.Hdr.XPixelsPerInch = pixPerMetre;

            // pixelConv converts bitmap pixels and docPixelConv converts screen pixels, so both
            // kinds of width end up in twips.
            PixelConverter pixelConv = new PixelConverter(dpi);
            PixelConverter docPixelConv = new PixelConverter(docDpiX);

            // With no items the loop never runs, and the method returns null after closing the
            // font.
            while (Results.Hdr.NumItems > 0)
            {
                // Init
                thisCh = ' ';
                sameLine = false;
                writeoutput = false;

                // When FormatText is false, the code skips to the plain-text fallback below.
                if (FI.FormatText)
                {

                    // Init Word Array
                    int lineDefaultCount = 500;
                    // Starts with 500 word slots. The loop below grows it by 500 when the current
                    // index reaches the last slot.
                    WI = new WORDINFO[lineDefaultCount];

                    // Init Find Min, Max of the overall page
                    MinPageX = gMAXLONG;
                    MinPageY = gMAXLONG;
                    MaxPageX = gMINLONG;
                    MaxPageY = gMINLONG;
                    WiiC = 0;
                    LIiC = 0;
                    WI[WiiC].Text = "";

                    // count words and lines
                    for (index = 0; index <= Results.Hdr.NumItems - 1; index++)
                    {
                        thisCh = (char)Results.Item[index].OCRCha;
                        if ((thisCh == TOK_CHARLINE) | (thisCh == CHAR_SPACE))
                        {
                            if (thisCh == TOK_CHARLINE)
                            {
                                LIiC += 1;
                            }
                            // Repeated separators open no empty words, because a new slot starts
                            // only after a non-empty word.
                            if (WI[WiiC].Text != "")
                            {
                                WiiC += 1;
                                WI[WiiC].Text = "";
                                // Growing here keeps WiiC + 1 inside the array for the next word.
                                if (WiiC >= WI.Length - 1)
                                    Array.Resize(ref WI, WiiC + lineDefaultCount);
                            }
                        }
                        else
                        {
                            // The first character of a word records where the word starts in
                            // Results.Item. The bounding-box loop later relies on that index.
                            if (WI[WiiC].Text == "")
                                WI[WiiC].ResultsInd = index;
                            WI[WiiC].Text += thisCh;
                            WI[WiiC].LineNo = LIiC;
                            // Page extents come only from character positions, not from their
                            // dimensions, and separators are ignored.
                            if (Results.Item[index].XPos < MinPageX)
                                MinPageX = Results.Item[index].XPos;
                            if (Results.Item[index].YPos < MinPageY)
                                MinPageY = Results.Item[index].YPos;
                            if (Results.Item[index].XPos > MaxPageX)
                                MaxPageX = Results.Item[index].XPos;
                            if (Results.Item[index].YPos > MaxPageY)
                                MaxPageY = Results.Item[index].YPos;
                        }
                    } // next index

                    // Last Word
                    if (WI[WiiC].Text != "")
                    {
                        // An unterminated last word is counted, and its line is counted too.
                        WiiC += 1;
                        LIiC += 1;
                    }
                    // lenf is the number of non-empty words. A trailing empty slot after a final
                    // separator is excluded.
                    lenf = WiiC;
                    lnNo = LIiC;

                    // Trims the array to exactly lenf words, so later loops can bound on lenf and
                    // WI.Length alike.
                    if (WI.Length > lenf - 1)
                        Array.Resize(ref WI, lenf);

                    // Init ABC Array
                    abc = new ABCFLOAT[256];

                    // Minimum word height for a height sample. Example: pixPerMetre 11811 gives
                    // 11811 * 6 / 11811 + 0.9999 = 6.9999, truncated to 6.
                    MinLineHt = (int)((pixPerMetre * 6) / 11811f + 0.9999);

                    avgWi = 0;
                    avgLi = 0;

                    // For each word: build the bounding box, rate the characters, measure the
                    // rendered width, then decide whether it is excluded.
                    for (WiiC = 0; WiiC <= (lenf - 1); WiiC++)
                    {
                        badWord = false;
                        bad = 0;
                        fit = 0;

                        // init min max
                        WI[WiiC].MinX = gMAXLONG;
                        WI[WiiC].MaxX = gMINLONG;
                        WI[WiiC].MinY = gMAXLONG;
                        WI[WiiC].MaxY = gMINLONG;

                        // Walks the word's contiguous items. MaxX and MaxY use the inclusive last
                        // pixel, position + dimension - 1.
                        for (index = WI[WiiC].ResultsInd; index <= (WI[WiiC].ResultsInd + WI[WiiC].Text.Length - 1); index++)
                        {
                            if (Results.Item[index].XPos < WI[WiiC].MinX)
                                WI[WiiC].MinX = Results.Item[index].XPos;
                            if ((Results.Item[index].XPos + Results.Item[index].XDim - 1) > WI[WiiC].MaxX)
                                WI[WiiC].MaxX = Results.Item[index].XPos + Results.Item[index].XDim - 1;
                            if (Results.Item[index].YPos < WI[WiiC].MinY)
                                WI[WiiC].MinY = Results.Item[index].YPos;
                            if ((Results.Item[index].YPos + Results.Item[index].YDim - 1) > WI[WiiC].MaxY)
                                WI[WiiC].MaxY = Results.Item[index].YPos + Results.Item[index].YDim - 1;

                            fit = fit + 1;
                            // Counts characters that isBadChar rates 1.
                            bad = bad + isBadChar(AvgLineHeight, index);
                        } // next index

                        // Example: 2 bad characters in 5 give 40%, and the word is excluded. 1 in
                        // 5 gives exactly 20%, which is not above 20, so the word is kept.
                        float badPercent = (float)bad / fit * 100;
                        if (badPercent > 20)
                            badWord = true;

                        // subtract page margins
                        if (!FI.LeftMargin)
                        {
                            // Only X is shifted. Y stays absolute, which the leading blank-line
                            // count relies on.
                            WI[WiiC].MinX = WI[WiiC].MinX - MinPageX;
                            WI[WiiC].MaxX = WI[WiiC].MaxX - MinPageX;
                        }

                        // cx reset to 0 marks "not measured". Only words with a positive measured
                        // width count in measuredWords.
                        csz.cx = 0;
                        if (WI[WiiC].Text.Length == 1)
                        {
                            // The character is truncated to one byte to index the 256-entry cache.
                            // Codes above 255 wrap.
                            byteCh = (byte)WI[WiiC].Text[0];
                            // A non-zero B means the cache slot is already filled, so no GDI call
                            // is needed.
                            if (abc[byteCh].abcfB != 0)
                            {
                                WI[WiiC].abc = abc[byteCh];
                                csz.cx = (int)(abc[byteCh].abcfB);
                            }
                            else
                            {
                                // On failure the slot stays zero and cx stays 0, so the word
                                // counts as unmeasured.
                                if (GetCharABCWidthsFloatA(charhdc, byteCh, byteCh, ref abc[byteCh]) != 0)
                                {
                                    WI[WiiC].abc = abc[byteCh];
                                    csz.cx = (int)(abc[byteCh].abcfB);
                                }
                            }
                            // Single-character words get no height, so they never add to the
                            // height samples.
                            csz.cy = 0;
                        }
                        else
                        {
                            // Multi-character words take the full GDI extent, then remove the
                            // first character's A and the last character's C spacing so that abcfB
                            // approximates the ink width.
                            if (GetTextExtentPoint32A(charhdc, WI[WiiC].Text, WI[WiiC].Text.Length, ref csz) != 0)
                            {
                                // Start from the full extent with zero bearings. The first
                                // character's A and the last's C are then taken from the cache or
                                // GDI.
                                WI[WiiC].abc.abcfA = 0;
                                WI[WiiC].abc.abcfB = csz.cx;
                                WI[WiiC].abc.abcfC = 0;
                                byteCh = (byte)WI[WiiC].Text[0];
                                if (abc[byteCh].abcfB != 0)
                                {
                                    WI[WiiC].abc.abcfA = abc[byteCh].abcfA;
                                    WI[WiiC].abc.abcfB = WI[WiiC].abc.abcfB - abc[byteCh].abcfA;
                                }
                                else
                                {
                                    if (GetCharABCWidthsFloatA(charhdc, byteCh, byteCh, ref abc[byteCh]) != 0)
                                    {
                                        WI[WiiC].abc.abcfA = abc[byteCh].abcfA;
                                        WI[WiiC].abc.abcfB = WI[WiiC].abc.abcfB - abc[byteCh].abcfA;
                                    }
                                }

                                // The C value subtracted belongs to the last character.
                                byteCh = (byte)WI[WiiC].Text[WI[WiiC].Text.Length - 1];
                                if (abc[byteCh].abcfB != 0)
                                {
                                    WI[WiiC].abc.abcfC = abc[byteCh].abcfC;
                                    WI[WiiC].abc.abcfB = WI[WiiC].abc.abcfB - abc[byteCh].abcfC;
                                }
                                else
                                {
                                    if (GetCharABCWidthsFloatA(charhdc, byteCh, byteCh, ref abc[byteCh]) != 0)
                                    {
                                        WI[WiiC].abc.abcfC = abc[byteCh].abcfC;
                                        WI[WiiC].abc.abcfB = WI[WiiC].abc.abcfB - abc[byteCh].abcfC;
                                    }
                                }
                                // The trimmed B is used both as the measured width and later via
                                // abc.abcfA for the word's start offset.
                                csz.cx = (int)WI[WiiC].abc.abcfB;
                            }
                        }

                        float avgWidthPerChar = 0;
                        // Excluded words are still laid out. They only feed the per-line bad-word
                        // ratio.
                        WI[WiiC].excludeWord = badWord;
                        // Only non-excluded words with a measured width count toward measuredWords.
                        // measuredWords later acts as the "any usable word" test.
                        if (!badWord && csz.cx > 0)
                        {
                            measuredWords = measuredWords + 1;
                            avgWi += csz.cx / ((float)WI[WiiC].MaxX - WI[WiiC].MinX + 1);
                            avgWidthPerChar = avgWi / measuredWords;
                            // The height sample needs a GDI height, which only multi-character
                            // words have, and a box at least MinLineHt pixels tall.
                            if ((csz.cy > 0) & (WI[WiiC].MaxY - WI[WiiC].MinY + 1 >= MinLineHt))
                            {
                                heightSamples = heightSamples + 1;
                                avgLi += csz.cy / ((float)WI[WiiC].MaxY - WI[WiiC].MinY + 1);
                            }
                        }
                    } // next WiiC
                    // Released so the next pass starts with an empty cache.
                    abc = null;

                    // The layout uses plain DPI ratios for mapping. Example: screen 96 dpi and
                    // bitmap 300 dpi give avgWi 0.32 and avgLi 0.32 * 0.9 = 0.288 with the default
                    // scales.
                    avgWi = (float)docDpiX / dpi;
                    avgLi = (float)docDpiY / dpiv;

                    avgWi *= ScaleX;
                    avgLi *= ScaleY;

                    // LI is replaced again for every line below, so only the last line's entry
                    // remains after layout.
                    LI = new LINEINFO[lenf];
                    countLI = 0;

                    // Declared inside the pass, so each re-layout looks for the widest line
                    // afresh.
                    int PageWidthTwipsMax = gMINLONG;
                    if ((measuredWords > 0) && (avgWi > 0))
                    {
                        // With GenericTypographic, the difference between "H H" and "HH" isolates
                        // the width a space adds between glyphs.
                        spaceWidth = TextWidth("H H") - TextWidth("HH");
                        spaceHeight = TextHeight(" ");

                        // MinGapX is per pixel of word height. The line loop multiplies it by the
                        // word's height to get the minimum horizontal gap that forces extra
                        // padding.
                        MinGapX = spaceWidth * FI.MinXSpaceFac / avgWi / spaceHeight;
                        // Example: spaceHeight 15 and avgLi 0.288 give MinGapY = 1.5 / 0.288 * 15
                        // = 78.1 bitmap pixels of vertical gap before blank lines are added.
                        MinGapY = FI.MinYSpaceFac / avgLi * spaceHeight;

                        // Used as the bitmap-pixel height of one blank line in the vertical gap
                        // loops. Example: (int)(15 / 0.288 * 1.0) = 52.
                        MaxGapX = (int)((spaceHeight / avgLi) * LineHeightScale);

                        // Collate Lines
                        pStr = "";
                        // Collation starts at the first word and its line. lineBottom tracks the
                        // bottom of the first word of the current line.
                        WiiC = 0;
                        lnNo = WI[WiiC].LineNo;
                        lineBottom = WI[0].MaxY;
                        // Top-of-page blank lines are emitted only when vertical gaps are not
                        // collapsed.
                        if (!FI.CollapseY)
                        {
                            lineTop = WI[0].MinY;
                            if (lineTop > MinGapY)
                            {
                                // Example: lineTop 200 and step 52 run at 200, 148, 96 and 44,
                                // giving four line breaks before the first line.
                                while (lineTop > 0)
                                {
                                    pStr += CHAR_CRLF;
                                    lineTop -= MaxGapX;
                                }
                            }
                        }

                        // Each outer pass builds one text line from consecutive words that share a
                        // LineNo.
                        while (WiiC < lenf)
                        {
                            LineLeft = gMAXLONG;
                            LineTop = gMAXLONG;
                            LineRight = gMINLONG;
                            LineBottom = gMINLONG;
                            LineWidth = 0;
                            LineHeight = 0;

                            if (WiiC > 0)
                            {
                                if (WI[WiiC - 1].LineNo != WI[WiiC].LineNo)
                                {
                                    // Gap between this line's first word top and the previous
                                    // line's first word bottom, in bitmap pixels.
                                    lineTop = WI[WiiC].MinY - lineBottom;
                                    if (lineTop > MinGapY)
                                    {
                                        // Collapsed mode adds one blank line for any large gap,
                                        // whatever its size.
                                        if (FI.CollapseY)
                                        {
                                            pStr += CHAR_CRLF;      // Not sure this is exactly right.  It is possible that lines are skipped but recognized as a blank line.
                                        }
                                        else
                                        {
                                            // Example: gap 130 with step 52 runs at 130 and 78,
                                            // giving two extra breaks. The normal break after each
                                            // line is added separately.
                                            while (lineTop > MaxGapX)
                                            {
                                                pStr += CHAR_CRLF;
                                                lineTop -= MaxGapX;
                                            }
                                        }
                                    }
                                    // Resyncs lnNo to the word's line, so line numbers skipped by
                                    // empty lines do not stall the inner loop.
                                    lnNo = WI[WiiC].LineNo;
                                    lineBottom = WI[WiiC].MaxY;
                                }
                            }
                            string newLine = "";
                            int newLineWidth = 0;
                            // Collects the words of line lnNo. The break below stops at the last
                            // word, so WI is never read past lenf.
                            while (WI[WiiC].LineNo == lnNo)
                            {
                                // space between words
                                if (WiiC > 0)
                                    sameLine = WI[WiiC - 1].LineNo == lnNo;
                                else
                                    sameLine = false;
                                // Between words on one line the default separation is one space.
                                // The first word of a line gets none.
                                if (sameLine)
                                {
                                    gap = WI[WiiC].MinX - WI[WiiC - 1].MaxX;
                                    nwidth = 1;
                                }
                                else
                                {
                                    // For a line's first word the gap is its distance from the
                                    // page's left edge.
                                    gap = WI[WiiC].MinX;
                                    nwidth = 0;
                                }
                                // The threshold grows with word height. Example: MinGapX 1.0 and a
                                // 30-pixel-tall word need a gap over 30 pixels before padding is
                                // computed.
                                if (gap > MinGapX * (WI[WiiC].MaxY - WI[WiiC].MinY + 1))
                                {
                                    // Target screen x for the word: its bitmap x mapped by avgWi,
                                    // pulled left by its leading bearing so the ink lands at that
                                    // point.
                                    MaxX = (int)(WI[WiiC].MinX * avgWi - WI[WiiC].abc.abcfA);
                                    if (MaxX > newLineWidth)
                                    {
                                        // Counts how many spaces of pad fit in the remaining
                                        // pixels. Example: target 159, current width 100 and
                                        // 3-pixel spaces give nFit 19, so 19 spaces are used. pad
                                        // caps this at 1000.
                                        if (GetTextExtentExPointA(charhdc, pad, pad.Length, MaxX - newLineWidth, ref nFit, IntPtr.Zero, ref csz) != 0)
                                        {
                                            if (nFit > 0)
                                                nwidth = nFit;

                                        }
                                    }
                                }
                                // Words always go into the line, even if the measuring call below
                                // fails.
                                newWord = new string(' ', nwidth) + WI[WiiC].Text;
                                newLine += newWord;
                                // The whole line is measured after each word, so the next word's
                                // padding is relative to the real rendered width.
                                if (GetTextExtentPoint32A(charhdc, newLine, newLine.Length, ref csz) != 0)
                                {
                                    newLineWidth = csz.cx;
                                    if (LineLeft > WI[WiiC].MinX)
                                        LineLeft = WI[WiiC].MinX;
                                    if (LineTop > WI[WiiC].MinY)
                                        LineTop = WI[WiiC].MinY;
                                    if (LineRight < WI[WiiC].MaxX)
                                        LineRight = WI[WiiC].MaxX;
                                    if (LineBottom < WI[WiiC].MaxY)
                                        LineBottom = WI[WiiC].MaxY;
                                    LineHeight = LineBottom - LineTop;
                                    // LineWidth is the right edge measured from the page's left,
                                    // not Right - Left.
                                    LineWidth = LineRight;
                                    totWords++;
                                    if (WI[WiiC].excludeWord)
                                        badWords++;
                                }
                                WiiC++;
                                badWord = false;
                                if (WiiC >= lenf)
                                    break;
                            } 

                            // A fresh array is allocated here for each line, and the entry for
                            // this line is written into it.
                            LI = new LINEINFO[lenf + 1];
                            // Incremented before the store, so line entries start at index 1.
                            countLI++;
                            LI[countLI].Left = LineLeft;
                            LI[countLI].Top = LineTop;
                            LI[countLI].Right = LineRight;
                            LI[countLI].Bottom = LineBottom;
                            LI[countLI].width = LineWidth;
                            LI[countLI].height = LineHeight;
                            // csz holds the extent of the whole rendered line from the last measure,
                            // giving the line's width in screen pixels.
                            LI[countLI].nwidth = csz.cx;
                            // nheight keeps the rendered line height from the same last
                            // measurement as nwidth.
                            LI[countLI].nheight = csz.cy;
                            LI[countLI].widthTwips = pixelConv.ToTwips(LineWidth);
                            LI[countLI].heightTwips = pixelConv.ToTwips(LineHeight);
                            // Rendered sizes convert at the screen DPI, unlike the bitmap box
                            // sizes above, which convert at the bitmap DPI.
                            LI[countLI].nwidthTwips = docPixelConv.ToTwips(csz.cx);
                            LI[countLI].nheightTwips = docPixelConv.ToTwips(csz.cy);
                            LI[countLI].Text = newLine;

                            // badWords counts the line's words marked excluded. With totWords at 0
                            // this division gives NaN, and the NaN comparison fails.
                            LineRatio = badWords / totWords * 100;
                            // Example: 2 excluded words of 8 give 25%, and the line is excluded,
                            // which only keeps it out of the page-width test.
                            if (LineRatio > 20)
                            {
                                LI[countLI].excludeLine = true;
                            }
                            else
                            {
                                LI[countLI].excludeLine = false;
                                // find max line width
                                if (PageWidthTwipsMax < LI[countLI].nwidthTwips)
                                {
                                    // Only the widest non-excluded line so far can set the scale.
                                    PageWidthTwipsMax = LI[countLI].nwidthTwips;
                                    MinPageWidth = (float)PageWidthTwips / (float)LI[countLI].nwidthTwips;
                                    if (MinPageWidth > 0.75)  // minimum width
                                        pageScale = MinPageWidth;
                                }
                            }
                            // Excluded lines are still written. Each line ends with CRLF.
                            pStr += newLine + CHAR_CRLF;
                            // This increment is overwritten by the resync at the next line start
                            // whenever the next word's LineNo differs.
                            lnNo++;

                            // Line Ratio
                            badWords = 0;
                            // Bad-word and word counts restart for each line.
                            totWords = 0;
                        }

                        // remove last crlf added
                        if (pStr.Substring(pStr.Length - 2, 2) == CHAR_CRLF)
                            pStr = pStr.Substring(0, pStr.Length - 2);

                        // pageScale stays at 0 when no line qualified; the layout is then kept
                        // as it is.
                        if (pageScale > 0 && pageScale < 0.99)  // if less than 1% smaller 
                        {
                            // ScaleX is replaced with the ratio, not multiplied. The next pass
                            // maps positions with docDpiX / dpi * pageScale.
                            ScaleX = pageScale;

                            // firstLargerFontSize is 0 on the first retry, so the first retry
                            // changes only the scale. Every later retry also lowers the font by
                            // one point.
                            if (firstLargerFontSize > 0)
                            {
                                if (charFont.Size - 1 > 0)
                                {
                                    SetFont((int)(charFont.Size - 1), FontStyle.Regular);
                                    firstLargerFontSize = 0;
                                }
                            }
                            // The layout is discarded and redone in the same DC, with the font
                            // and scale set above.
                            pStr = "";
                            // After the first retry this stays at 1, which triggers the font
                            // reduction on every later retry.
                            firstLargerFontSize++;
                            // go back and process input at new size/scale
                            continue;
                        }
                        else
                        {
                            // The line fits, or no line set a scale, so the laid-out text stands.
                            writeoutput = true;
                            // process input complete
                        }
                    }
                    else
                    {
                        // No measured words or a non-positive ratio sends the method to the
                        // plain-text fallback.
                        writeoutput = false;
                        // process input complete no results.
                    }
                }

                // Not Format
                if (writeoutput == false)
                {
                    // Fallback output: characters in stream order, with no padding or blank-line
                    // logic.
                    pStr = "";
                    for (index = 0; index <= Results.Hdr.NumItems - 1; index++)
                    {
                        thisCh = (char)(Results.Item[index].OCRCha);
                        // Line markers become CRLF. Spaces and all other characters are copied as
                        // they are.
                        if (thisCh == TOK_CHARLINE)
                        {
                            pStr += CHAR_CRLF;
                        }
                        else
                        {
                            pStr += thisCh;
                        }
                    } // next index
                }

                // Ends the retry loop, since every pass that reaches this point returns.
                CloseFont();
                return pStr;
            }

            // Reached only when there are no items, and pStr is then still null.
            CloseFont();
            return pStr;
        }


        public void InitFont()
        {
            // Opens the measuring session: the screen DPI is read from the form's Graphics, its
            // HDC is taken, and a new font is selected. charoldfnt keeps the previously selected
            // font for CloseFont.
            charg = Frm.CreateGraphics();
            charg.PageUnit = GraphicsUnit.Pixel;
            docDpiX = (int)charg.DpiX;
            docDpiY = (int)charg.DpiY;
            // While charg holds its HDC it cannot be used for drawing or measuring. TextWidth and
            // TextHeight therefore create their own Graphics.
            charhdc = charg.GetHdc();

            charfontSize = FontSize;
            // Each call resets the font to the FontName and FontSize fields, which undoes any
            // reduction from a previous call's retries.
            if (charFont != null) charFont.Dispose();
            charFont = new Font(FontName, charfontSize);
            // ToHfont creates a GDI font handle. After this the selected font belongs to the
            // session and is deleted in CloseFont or SetFont.
            charoldfnt = SelectObject(charhdc, charFont.ToHfont());
        }

        public void CloseFont()
        {
            // Released GDI objects
            DeleteObject(SelectObject(charhdc, charoldfnt));
            // The line before restores the original font and deletes the session's handle returned
            // by SelectObject. Only then is the HDC released and the Graphics disposed, and
            // charFont stays alive for FormatText.
            charg.ReleaseHdc(charhdc);
            charg.Dispose();
        }

        public void SetFont(int fontSize, FontStyle fStyle = FontStyle.Regular)
        {
            // When the size is unchanged nothing is reselected, and the style argument has no
            // effect.
            if (fontSize != charfontSize)
            {
                Font oldFont = charFont;
                charFont = new Font(FontName, fontSize, fStyle);
                // Selects the new handle and deletes the one it replaces, then disposes the old
                // managed Font.
                DeleteObject(SelectObject(charhdc, charFont.ToHfont()));
                oldFont.Dispose();
            }

            charfontSize = fontSize;
        }

        public int isBadChar(int AvgLineHeight, int ItemNo)
        {
            // Returns 1 for a character that does not suit the width measurement, and 0 otherwise.
            int res = 1;
            // The accepted height band is AvgLineHeight plus or minus half. Example: 20 gives 10
            // to 30 pixels.
            int AvgLineHeightAdj = (int)(AvgLineHeight * 0.5);

            // Characters outside the height band are rated bad whatever they are.
            if (Results.Item[ItemNo].YDim >= (AvgLineHeight - AvgLineHeightAdj) && Results.Item[ItemNo].YDim <= (AvgLineHeight + AvgLineHeightAdj))
            {
                // Codes 48 to 122, '0' through 'z'. Every character outside them is rated bad.
                if (Results.Item[ItemNo].OCRCha > 47 && Results.Item[ItemNo].OCRCha < 123)  // include numeric or alpha chars only
                {
                    // Listed characters are rated bad even inside the band and range.
                    switch ((char)Results.Item[ItemNo].OCRCha)
                    {
                        case '1':
                        case ':':
                        case ';':
                        case '<':
                        case '=':
                        case '>':
                        case '?':
                        case '@':
                        case 'I':
                        case 'J':
                        case 'K':
                        case '[':
                        case '\\':
                        case ']':
                        case '^':
                        case '_':
                        case '`':
                        case 'f':
                        case 'i':
                        case 'j':
                        case 'l':
                        case 't':
                            // Listed characters keep res at 1.
                            break;
                        default:
                            // Only in-band characters in range and not listed reach this, giving
                            // 0.
                            res = 0;
                            break;
                    }
                }
            }
            // The result is added into the word's bad count for the 20% exclusion test.
            return res;
        }

        public float TextWidth(string txt)
        {
            // A separate Graphics is used because charg's HDC is held during layout. Widths are in
            // pixels for the current charFont.
            using (Graphics g = Frm.CreateGraphics())
            {
                g.PageUnit = GraphicsUnit.Pixel;
                // GenericTypographic leaves out the extra padding of the default format, so
                // differences between strings isolate glyph advances.
                return g.MeasureString(txt, charFont, -1, StringFormat.GenericTypographic).Width;
            }
        }

        public float TextHeight(string txt)
        {
            using (Graphics g = Frm.CreateGraphics())
            {
                g.PageUnit = GraphicsUnit.Pixel;
                // Used with a single space to get the line height of charFont, the base for the
                // vertical gap thresholds.
                return g.MeasureString(txt, charFont, -1, StringFormat.GenericTypographic).Height;
            }
        }
    }
}
