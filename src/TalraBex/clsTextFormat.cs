/*
 * Turns OCR character records into line-ordered text. A count-prefixed, carriage-return separated
 * string of character, space and line records is parsed into characters, words and line fragments.
 * These are grouped into paragraphs and lines, reordered, measured and written back out in the
 * same record style for a plain-text or RTF formatter. All stages share the instance arrays, each
 * indexed from 1 with slot 0 unused, so the public entry points run them in a fixed order: load,
 * sort fragments by top, build paragraphs, build lines, sort fragments inside lines by left,
 * compute average heights, serialize. The padding, blank-line and page-text helpers work on the
 * same line array.
 */
using System;
using System.Text;
using System.Drawing;
using System.Runtime;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace TalraBex {
    class clsTextFormat {


        /// <summary>
        /// Separates the fields inside one record; the records themselves are split on CHAR_CR.
        /// </summary>
        public const char TOK_CHARPARAM = (char)0x1;
        /// <summary>
        /// A record starting with this character ends the current line fragment on input and marks
        /// the end of each line on output.
        /// </summary>
        public const char TOK_CHARLINE = (char)0x2;
        public const char CHAR_CR = '\r';
        public const char CHAR_SPACE = ' ';
        public const string CHAR_CRLF = "\r\n";
        /// <summary>
        /// In LineFragsMergeIntoLines, a fragment joins a line when their vertical overlap is at
        /// least this percent of the shorter of the two heights.
        /// </summary>
        public const int MinOverlapPct = 40;
        /// <summary>
        /// In LinesGetAvgHeight, a distance to the next line's bottom below this multiple of a
        /// line's height counts as regular line spacing.
        /// </summary>
        public const float LineHeightMult = 1.9f;

        /// <summary>
        /// Each object array starts at index 1: the *Last field holds the last used index and the
        /// *Max field the array length after trimming.
        /// </summary>
        private CHARSTRCT[] charObjs = null;
        private int charObjsLast = 0;

        private WORDSTRCT[] wordObjs = null;
        private int wordObjsLast = 0;
        private int wordObjsMax = 0;

        private LINEFRAGSTRCT[] lineFragObjs = null;
        private int lineFragObjsLast = 0;
        private int lineFragObjsMax = 0;

        private LINESTRCT[] lineObjs = null;
        private int lineObjsLast = 0;
        private int lineObjsMax = 0;

        /// <summary>
        /// Filled by LineFragsToParagraphs; the serialized output is built from lineObjs, not from
        /// these paragraphs.
        /// </summary>
        public PARAGRAPHSTRCT[] paragraphObjs = null;
        public int paragraphObjsLast = 0;
        private int paragraphObjsMax = 0;

        /// <summary>
        /// The BestHeight-based pair includes spacing between lines; the NoPadding pair uses each
        /// line's own box height and is the value handed to the formatters.
        /// </summary>
        private int AvgLineHeight;
        private float AvgLineHeight_StdDev;
        private int AvgLineHeightNoPadding;
        private float AvgLineHeightNoPadding_StdDev;

        private string gTextOut;
        /// <summary>
        /// Set by each FormatText call; PadWord measures text in this form's Font.
        /// </summary>
        private Form gFrm;

        // Public Functions
        public clsTextFormat()
            {
            }

        /// <summary>
        /// Returns an empty string when chars is empty; otherwise gTextOut first holds the
        /// reserialized records and is then replaced by the plain formatter's result.
        /// </summary>
        public string FormatTextPlain(Form frm, string chars, int XPelsPerInch)
            {
            this.gFrm = frm;
            this.gTextOut = "";

            if (CharsWordsAndLineFragsLoad(chars))
                {
                // Top-to-bottom order has to come first: both grouping passes scan fragments from
                // index 1, so higher fragments seed paragraphs and lines before lower ones.
                LineFragsSortTopToBottom();
                LineFragsToParagraphs();
                LineFragsMergeIntoLines();
                LineFragsSortInLinesLeftToRight();
                LinesGetAvgHeight();
                // Rewrites gTextOut as records in line order; that string is what the formatter
                // receives.
                LinesGet_TOCRRESULTS();
                clsTextFormatPlain f = new clsTextFormatPlain();
                gTextOut = f.FormatText(frm, gTextOut, XPelsPerInch, AvgLineHeightNoPadding);
                }

            return gTextOut;
            }
        /// <summary>
        /// Runs the same pipeline as FormatTextPlain; only the final formatter differs, and it also
        /// receives the bitmap and the collapseMargins flag.
        /// </summary>
        public string FormatTextRtf(Form frm, string chars, Bitmap Bmp, bool collapseMargins = false)
            {
            this.gFrm = frm;
            this.gTextOut = "";

            if (CharsWordsAndLineFragsLoad(chars))
                {
                LineFragsSortTopToBottom();
                LineFragsToParagraphs();
                LineFragsMergeIntoLines();
                LineFragsSortInLinesLeftToRight();
                LinesGetAvgHeight();

                LinesGet_TOCRRESULTS();

                clsTextFormatRtf f = new clsTextFormatRtf();
                gTextOut = f.FormatText(frm, gTextOut, Bmp, AvgLineHeightNoPadding, collapseMargins);
                }

            return gTextOut;
            }

        /// <summary>
        /// Parses the record string into charObjs, wordObjs and lineFragObjs, returning false only
        /// for empty input. The first record is a count that sizes all three arrays at count + 1,
        /// leaving index 0 unused. Each later record is split on TOK_CHARPARAM: a space closes the
        /// open word into the open fragment, a TOK_CHARLINE record opens a new fragment, and
        /// anything else is a character with seven numeric fields.
        /// </summary>
        private bool CharsWordsAndLineFragsLoad(string chars)
            {
            int i;
            // i counts characters in the open word and x counts closed words in the open fragment;
            // they gate the space and line cases so that empty words and empty fragments are not
            // closed.
            int x;

            string buff;

            bool rc = false;
            char chr;

            string[] charLines;
            string[] charParts;

            string[] charData;
            int maxChar;
            int maxWord;
            int maxFrag;

            if (chars != "")
                {
                // Splits on CR only; the first element is the header count, and a trailing CR
                // yields an empty last record that the check below skips.
                charLines = chars.Split(CHAR_CR);

                i = 0;
                x = 0;

                // Resets the per-call state so a second call on the same instance starts afresh;
                // the paragraph and line arrays are rebuilt by their own passes.
                this.charObjs = null;
                this.charObjsLast = 0;

                this.wordObjs = null;
                this.wordObjsLast = 0;
                this.wordObjsMax = 0;
                this.lineFragObjs = null;
                this.lineFragObjsLast = 0;
                this.lineFragObjsMax = 0;

                foreach (var wordChars in charLines)
                    {
                    buff = wordChars;
                    if (this.charObjs == null)
                        {
                        // Convert.ToInt32 throws if the header is not a number.
                        maxChar = Convert.ToInt32(buff) + 1;
                        this.charObjs = new CHARSTRCT[maxChar];

                        this.wordObjsMax = maxChar;
                        this.wordObjs = new WORDSTRCT[this.wordObjsMax];
                        // Word 1 and fragment 1 are opened straight away, so during parsing there
                        // is always an open word and an open fragment to append to.
                        this.wordObjsLast = this.wordObjsLast + 1;
                        this.wordObjs[this.wordObjsLast].Index = this.wordObjsLast;
                        this.wordObjs[this.wordObjsLast].CharObjsList =
                            new charStrctList();

                        this.lineFragObjsMax = maxChar;
                        this.lineFragObjs = new LINEFRAGSTRCT[this.lineFragObjsMax];
                        this.lineFragObjsLast = this.lineFragObjsLast + 1;
                        this.lineFragObjs[this.lineFragObjsLast].Index =
                            this.lineFragObjsLast;
                        this.lineFragObjs[this.lineFragObjsLast].WordObjsList =
                            new wordStrctList();
                        }
                    else
                        {
                        charParts = buff.Split(TOK_CHARPARAM);
                        // Empty records, such as the one left by a trailing CR, are ignored.
                        if (charParts[0] != "")
                            {
                            chr = charParts[0][0];
                            switch (chr)
                                {
                                case CHAR_SPACE:
                                    // A space with no characters in the open word is dropped, so
                                    // repeated spaces do not produce empty words.
                                    if (i > 0)
                                        {
                                        WORDSTRCT word = this.wordObjs[this.wordObjsLast];
                                        LINEFRAGSTRCT frag = this.lineFragObjs[this.lineFragObjsLast];

                                        // The first word sets the fragment box and later words
                                        // only widen it, so the box ends up as the union of its
                                        // word boxes.
                                        if (frag.WordCount == 0)
                                            {
                                            frag.Rect.nLeft = word.Rect.nLeft;
                                            frag.Rect.nTop = word.Rect.nTop;
                                            frag.Rect.nRight = word.Rect.nRight;
                                            frag.Rect.nBottom = word.Rect.nBottom;
                                            }
                                        else
                                            {
                                            if (word.Rect.nLeft < frag.Rect.nLeft)
                                                frag.Rect.nLeft = word.Rect.nLeft;

                                            if (word.Rect.nTop < frag.Rect.nTop)
                                                frag.Rect.nTop = word.Rect.nTop;

                                            if (word.Rect.nRight > frag.Rect.nRight)
                                                frag.Rect.nRight = word.Rect.nRight;

                                            if (word.Rect.nBottom > frag.Rect.nBottom)
                                                frag.Rect.nBottom = word.Rect.nBottom;
                                            }

                                        frag.WordCount = frag.WordCount + 1;
                                        x++;
                                        // Each word is followed by one space, so the text of a
                                        // non-empty fragment ends with a space.
                                        frag.Text = frag.Text + word.Text + " ";
                                        frag.WordObjsList.AddLast(word);

                                        frag.Width = frag.Rect.nRight - frag.Rect.nLeft;
                                        frag.Height = frag.Rect.nBottom - frag.Rect.nTop;

                                        this.lineFragObjs[this.lineFragObjsLast] = frag;

                                        // Opens the next word slot; i restarts so the next space
                                        // only closes this word once a character has arrived.
                                        this.wordObjsLast++;
                                        this.wordObjs[this.wordObjsLast].Index = this.wordObjsLast;
                                        this.wordObjs[this.wordObjsLast].CharObjsList =
                                            new charStrctList();

                                        i = 0;
                                        }

                                    break;
                                case TOK_CHARLINE:
                                    // Break on cr in ocr result..
                                    if (x > 0)
                                        {
                                        // Only reached when the open fragment holds a closed word,
                                        // so consecutive line records produce a single break. i is
                                        // reset as well, so a word still open here is only closed
                                        // after another character arrives.
                                        this.lineFragObjsLast = this.lineFragObjsLast + 1;
                                        this.lineFragObjs[this.lineFragObjsLast].Index =
                                            this.lineFragObjsLast;
                                        this.lineFragObjs[this.lineFragObjsLast].WordObjsList =
                                            new wordStrctList();

                                        i = 0;
                                        x = 0;
                                        }

                                    break;
                                default:
                                    // Takes the next character slot; the text fields are integers
                                    // for left, top, right, bottom, font height, attributes and
                                    // font number, in that order.
                                    this.charObjsLast = this.charObjsLast + 1;
                                    CHARSTRCT c = this.charObjs[this.charObjsLast];

                                    c.index = this.charObjsLast;
                                    c.chr = chr;
                                    c.Rect.nLeft = Convert.ToInt32(charParts[1]);
                                    c.Rect.nTop = Convert.ToInt32(charParts[2]);
                                    c.Rect.nRight = Convert.ToInt32(charParts[3]);
                                    c.Rect.nBottom = Convert.ToInt32(charParts[4]);
                                    c.FontHeight = Convert.ToInt32(charParts[5]);
                                    c.FontAttribs = Convert.ToInt32(charParts[6]);
                                    c.FontNumber = Convert.ToInt32(charParts[7]);
                                    c.Width = c.Rect.nRight - c.Rect.nLeft;
                                    c.Height = c.Rect.nBottom - c.Rect.nTop;

                                    // A box with negative width, height, right or bottom is
                                    // rejected by giving its slot back, so the next character
                                    // overwrites it; for example, left 10 with right 5 gives width
                                    // -5 and is dropped.
                                    if (c.Width < 0 || c.Height < 0 ||
                                        c.Rect.nRight < 0 || c.Rect.nBottom < 0)
                                        {
                                        this.charObjsLast = this.charObjsLast - 1;
                                        }
                                    else
                                        {
                                        WORDSTRCT word = this.wordObjs[this.wordObjsLast];
                                        // Same union-of-boxes rule as for fragments, one level
                                        // down: the first character sets the word box.
                                        if (word.CharCount == 0)
                                            {
                                            word.Rect.nLeft = c.Rect.nLeft;
                                            word.Rect.nTop = c.Rect.nTop;
                                            word.Rect.nRight = c.Rect.nRight;
                                            word.Rect.nBottom = c.Rect.nBottom;
                                            }
                                        else
                                            {
                                            if (c.Rect.nLeft < word.Rect.nLeft)
                                                word.Rect.nLeft = c.Rect.nLeft;

                                            if (c.Rect.nTop < word.Rect.nTop)
                                                word.Rect.nTop = c.Rect.nTop;

                                            if (c.Rect.nRight > word.Rect.nRight)
                                                word.Rect.nRight = c.Rect.nRight;

                                            if (c.Rect.nBottom > word.Rect.nBottom)
                                                word.Rect.nBottom = c.Rect.nBottom;
                                            }

                                        word.CharCount = word.CharCount + 1;
                                        i++;
                                        // Only the first character of the field is kept, the same
                                        // one stored in chr.
                                        word.Text = word.Text + charParts[0][0];
                                        word.CharObjsList.AddLast(c);

                                        word.Width = word.Rect.nRight - word.Rect.nLeft;
                                        word.Height = word.Rect.nBottom - word.Rect.nTop;

                                        this.wordObjs[this.wordObjsLast] = word;
                                        this.charObjs[this.charObjsLast] = c;
                                        }

                                    break;
                                }
                            }
                        }
                    }

                // Resize objs array's to size used.
                Array.Resize(ref this.charObjs, this.charObjsLast + 1);

                // wordObjsLast and lineFragObjsLast point at the slot that was opened ahead of
                // time, and stepping back one drops it. So only words closed by a space and
                // fragments followed by a line record survive; for example, two words and then one
                // line record move lineFragObjsLast from 1 to 2 and back to 1.
                this.wordObjsLast = this.wordObjsLast - 1;
                this.wordObjsMax = this.wordObjsLast + 1;
                Array.Resize(ref this.wordObjs, this.wordObjsMax);

                this.lineFragObjsLast = this.lineFragObjsLast - 1;
                this.lineFragObjsMax = this.lineFragObjsLast + 1;
                Array.Resize(ref this.lineFragObjs, this.lineFragObjsMax);

                rc = true;
                }

            return rc;
            }

        /// <summary>
        /// Orders fragments by ascending top with an exchange sort over indices 1 to
        /// lineFragObjsLast. Example: tops 50, 10, 30 become 10, 50, 30 after the first pass and
        /// 10, 30, 50 after the second. Equal tops keep no set order.
        /// </summary>
        private void LineFragsSortTopToBottom()
            {
            int x;
            int y;

            for (x = 1; x <= this.lineFragObjsLast; x++)
                {
                for (y = x + 1; y <= this.lineFragObjsLast; y++)
                    {
                    if (this.lineFragObjs[x].Rect.nTop > this.lineFragObjs[y].Rect.nTop)
                        {
                        var lineFrag = this.lineFragObjs[x];
                        this.lineFragObjs[x] = this.lineFragObjs[y];
                        this.lineFragObjs[y] = lineFrag;
                        }
                    }
                }
            }

        /// <summary>
        /// Groups fragments into paragraphs by vertical closeness and horizontal overlap. Each
        /// fragment not yet in a paragraph seeds a new one. Every other free fragment is then
        /// tested against the most recently joined fragment (vertically) and the paragraph box
        /// (horizontally), and it joins when it is close enough and ParagraphWillMerge finds no
        /// clash. HasParagraph and ParagraphIndex are stored in the array so later seeds skip
        /// fragments already taken.
        /// </summary>
        private void LineFragsToParagraphs()
            {
            bool bOverlap;
            int x, y;
            int gLineFragLeft, gLineFragRight, gLineFragTop,
                gLineFragBottom, gLineFragWidth, gLineFragHeight;

            float percOverlap, baseHeight, topHeight;

            int gLeft, gRight, gTop, gBottom, gWidth, gHeight;
            RECTSTRCT gRect;

            LINEFRAGSTRCT lineFrag, lineFrag2;
            PARAGRAPHSTRCT paragraph;

            this.paragraphObjsLast = 0;
            // Each paragraph comes from a distinct seed fragment, so there is at most one
            // paragraph per fragment; lineFragObjsLast + 1 slots suffice before the trim at the
            // end.
            this.paragraphObjsMax = this.lineFragObjsLast;
            this.paragraphObjs = new PARAGRAPHSTRCT[this.paragraphObjsMax + 1];
            for (x = 1; x <= this.lineFragObjsLast; x++)
                {
                lineFrag = this.lineFragObjs[x];
                if (lineFrag.HasParagraph != 1)
                    {
                    this.paragraphObjsLast = this.paragraphObjsLast + 1;
                    // Marks the seed in the array and then re-reads it, so the local also carries
                    // the flag when it is stored back after the inner loop.
                    this.lineFragObjs[x].HasParagraph = 1;
                    this.lineFragObjs[x].ParagraphIndex = this.paragraphObjsLast;
                    lineFrag = this.lineFragObjs[x];
                    paragraph = this.paragraphObjs[this.paragraphObjsLast];
                    paragraph.Index = this.paragraphObjsLast;
                    paragraph.LineFragObjsList = new lineFragStrctList();
                    paragraph.LineFragObjsList.AddLast(lineFrag);
                    // The seed's text ends with CR; each joined fragment appends its text, then CR
                    // and a space.
                    paragraph.Text = paragraph.Text + lineFrag.Text + CHAR_CR;
                    paragraph.LineFragCount = 1;
                    paragraph.Rect = lineFrag.Rect;
                    paragraph.Width = lineFrag.Width;
                    paragraph.Height = lineFrag.Height;

                    // The g* values are the reference for the tests below: the horizontal edges
                    // follow the paragraph box, and the vertical ones move to each newly joined
                    // fragment.
                    gLeft = paragraph.Rect.nLeft;
                    gRight = paragraph.Rect.nRight;
                    gTop = paragraph.Rect.nTop;
                    gBottom = paragraph.Rect.nBottom;
                    gHeight = paragraph.Height;
                    gWidth = paragraph.Width;

                    for (y = 1; y <= this.lineFragObjsLast; y++)
                        {
                        if (y != x)
                            {
                            lineFrag2 = this.lineFragObjs[y];
                            if (lineFrag2.HasParagraph != 1)
                                {
                                gLineFragLeft = lineFrag2.Rect.nLeft;
                                gLineFragRight = lineFrag2.Rect.nRight;
                                gLineFragTop = lineFrag2.Rect.nTop;
                                gLineFragBottom = lineFrag2.Rect.nBottom;
                                gLineFragHeight = lineFrag2.Height;
                                gLineFragWidth = lineFrag2.Width;

                                // A fragment wholly left or right of the paragraph box cannot join
                                // it; boxes that only touch at an edge still go on to the vertical
                                // test.
                                if (gLineFragRight < gLeft)
                                    {
                                    continue; // next line frag to the left.
                                    }
                                if (gLineFragLeft > gRight)
                                    {
                                    continue; // next line frag to the right.
                                    }

                                bOverlap = false;

                                baseHeight = 0;
                                // Example: if the reference fragment has top 100, bottom 120 and
                                // height 20, the limit is 120 + 15 = 135, so a fragment with top
                                // 130 is close enough and one with top 140 is not.
                                if (gTop < gLineFragTop)
                                    {
                                    // Current line is above next line.
                                    baseHeight = (gBottom + (gHeight * 0.75f));

                                    // If new line's top is above the base height of the first
                                    // line plus a little padding under it, it's in the 
                                    // same paragraph.
                                    if (baseHeight > gLineFragTop)
                                        {
                                        bOverlap = true;
                                        }
                                    }
                                else
                                    {
                                    // Current line is below next line
                                    baseHeight = gLineFragBottom + (gLineFragHeight * 0.75f);

                                    // Is the top of the current line above the bottom of the
                                    // other line plus three quarters of its height?
                                    if (baseHeight > gTop)
                                        {
                                        bOverlap = true;
                                        }
                                    }

                                if (bOverlap == true)
                                    {
                                    // The grown box keeps the paragraph's top and only extends its
                                    // left, right and bottom edges.
                                    gRect = paragraph.Rect;

                                    if (lineFrag2.Rect.nLeft < paragraph.Rect.nLeft)
                                        {
                                        gRect.nLeft = lineFrag2.Rect.nLeft;
                                        }

                                    if (lineFrag2.Rect.nRight > paragraph.Rect.nRight)
                                        {
                                        gRect.nRight = lineFrag2.Rect.nRight;
                                        }

                                    if (lineFrag2.Rect.nBottom > paragraph.Rect.nBottom)
                                        {
                                        gRect.nBottom = lineFrag2.Rect.nBottom;
                                        }

                                    // Refuses the join when the grown box would overlap a fragment
                                    // of another paragraph that starts higher up, so one paragraph
                                    // does not swallow a neighbouring one.
                                    if (ParagraphWillMerge(this.paragraphObjsLast, gRect)
                                        == false)
                                        {
                                        paragraph.LineFragObjsList.AddLast(lineFrag2);
                                        lineFrag2.HasParagraph = 1;
                                        // ParagraphIndex is stored back at the end of this y step,
                                        // so later ParagraphWillMerge calls treat this fragment as
                                        // part of the paragraph.
                                        lineFrag2.ParagraphIndex = this.paragraphObjsLast;
                                        paragraph.Text = paragraph.Text + (lineFrag2.Text + CHAR_CR + " ");
                                        paragraph.LineFragCount = paragraph.LineFragCount + 1;
                                        paragraph.Rect = gRect;
                                        paragraph.Height = paragraph.Rect.nBottom - paragraph.Rect.nTop;
                                        paragraph.Width = paragraph.Rect.nRight - paragraph.Rect.nLeft;
                                        // The joined fragment becomes the vertical reference, so
                                        // the next candidate is measured from it and a paragraph
                                        // can chain downward one line at a time.
                                        gTop = lineFrag2.Rect.nTop;
                                        gBottom = lineFrag2.Rect.nBottom;
                                        gHeight = lineFrag2.Height;
                                        gWidth = paragraph.Width;
                                        gLeft = paragraph.Rect.nLeft;
                                        gRight = paragraph.Rect.nRight;
                                        }
                                    }

                                // Candidates that were not joined are stored back unchanged and
                                // stay free for later seeds.
                                this.lineFragObjs[y] = lineFrag2;
                                }
                            }
                        }

                    this.lineFragObjs[x] = lineFrag;
                    this.paragraphObjs[this.paragraphObjsLast] = paragraph;
                    }
                }

            // Trims the array to the paragraphs actually created, plus the unused slot 0.
            this.paragraphObjsMax = this.paragraphObjsLast + 1;
            Array.Resize(ref this.paragraphObjs, this.paragraphObjsMax);
            }

        /// <summary>
        /// Returns true when sRectStrct intersects a fragment outside paragraph pIndex whose top
        /// lies strictly above the rectangle's top. Rectangle.IntersectsWith needs an overlap with
        /// positive area, so boxes that only share an edge do not count. Example: for a new box
        /// with top 100, bottom 180, left 0 and right 200, a foreign fragment with top 90, bottom
        /// 110, left 50 and right 60 blocks the join, while one with top 150 is ignored because it
        /// starts lower.
        /// </summary>
        public bool ParagraphWillMerge(int pIndex, RECTSTRCT sRectStrct)
            {
            int x;
            bool Rc = false;

            Rectangle newRect;
            Rectangle oldRect;

            newRect = new Rectangle(sRectStrct.nLeft, sRectStrct.nTop,
                                    sRectStrct.nRight - sRectStrct.nLeft,
                                    sRectStrct.nBottom - sRectStrct.nTop);

            for (x = 1; x <= this.lineFragObjsLast; x++)
                {
                if (this.lineFragObjs[x].ParagraphIndex != pIndex)
                    {
                    oldRect = new Rectangle(this.lineFragObjs[x].Rect.nLeft,
                                            this.lineFragObjs[x].Rect.nTop,
                                            this.lineFragObjs[x].Rect.nRight -
                                                this.lineFragObjs[x].Rect.nLeft,
                                            this.lineFragObjs[x].Rect.nBottom -
                                                this.lineFragObjs[x].Rect.nTop);

                    if (oldRect.Top < newRect.Top)
                        {
                        if (oldRect.IntersectsWith(newRect))
                            {
                            Rc = true;
                            break;
                            }
                        }
                    }
                }

            return Rc;
            }

        /// <summary>
        /// Builds lines from fragments at the same height. Each fragment without HasLine seeds a
        /// line. Another free fragment joins when one of the two contains the other vertically, or
        /// when their shared height is at least MinOverlapPct of the shorter height, provided it
        /// does not overlap horizontally with any fragment already in the line. The line box grows
        /// on all sides after each join, so later tests use the enlarged box.
        /// </summary>
        private void LineFragsMergeIntoLines()
            {
            bool bOverlap;
            int x;
            int y;
            int gLineTop, gLineBottom, gLineHeight;
            int gLineFragLeft, gLineFragRight, gLineFragTop,
                 gLineFragBottom, gLineFragWidth, gLineFragHeight;
            float baseHeight, topHeight, percOverlap;

            // Use LineFrags and create LINE structs.
            // Descend thru LineFrags.Each time one is merged into a LINE, set its HasLine = 1
            // so wwe do not try to operate on that record, again.

            // Set up for LINE creation....
            this.lineObjsLast = 0;
            // Each line comes from a distinct seed fragment, so lineFragObjsLast + 1 slots are
            // enough before the final trim.
            this.lineObjsMax = this.lineFragObjsLast;
            this.lineObjs = new LINESTRCT[this.lineObjsMax + 1];
            for (x = 1; x <= this.lineFragObjsLast; x++)
                {
                LINEFRAGSTRCT lineFrag = this.lineFragObjs[x];
                if (lineFrag.HasLine != 1)
                    {
                    // Marked on the local only; it reaches the array when the fragment is stored
                    // back after the inner loop, which skips y == x anyway.
                    lineFrag.HasLine = 1;

                    this.lineObjsLast = this.lineObjsLast + 1;
                    LINESTRCT line = this.lineObjs[this.lineObjsLast];
                    line.Index = this.lineObjsLast;
                    line.LineFragObjsList = new lineFragStrctList();
                    line.LineFragObjsList.AddLast(lineFrag);
                    line.Text = line.Text + lineFrag.Text + " ";
                    line.LineFragCount = 1;
                    line.Rect = lineFrag.Rect;
                    line.Width = lineFrag.Width;
                    line.Height = lineFrag.Height;

                    gLineTop = line.Rect.nTop;
                    gLineBottom = line.Rect.nBottom;
                    gLineHeight = line.Height;

                    for (y = 1; y <= this.lineFragObjsLast; y++)
                        {
                        if (y != x)
                            {
                            LINEFRAGSTRCT lineFrag2 = this.lineFragObjs[y];
                            if (lineFrag2.HasLine != 1)
                                {
                                gLineFragTop = lineFrag2.Rect.nTop;
                                gLineFragBottom = lineFrag2.Rect.nBottom;
                                gLineFragHeight = lineFrag2.Height;

                                // Fragments entirely above or below the line box are skipped;
                                // boxes that only touch at an edge go on to the overlap test.
                                if (gLineFragBottom < gLineTop)
                                    {
                                    continue;   // We want next LINEFRAG not in a LINE, above the current one.
                                    }
                                if (gLineFragTop > gLineBottom)
                                    {
                                    continue;   // We want next LINEFRAG not in a LINE, below the current one.
                                    }

                                bOverlap = false;

                                // && binds tighter than ||, so this reads as: the line strictly
                                // contains the fragment vertically, or the fragment strictly
                                // contains the line.
                                if ((gLineTop < gLineFragTop) &&
                                    (gLineBottom > gLineFragBottom) ||
                                    (gLineFragTop < gLineTop) &&
                                    (gLineFragBottom > gLineBottom))
                                    {
                                    bOverlap = true;   // We got a fragment, bigger
                                    }
                                else
                                    {
                                    // topHeight is the smaller of the two heights, and the overlap
                                    // percentage is measured against it.
                                    if (gLineHeight > lineFrag2.Height)
                                        topHeight = lineFrag2.Height;
                                    else
                                        topHeight = gLineHeight;

                                    // Example: a line with top 100, bottom 120 and height 20, and
                                    // a fragment with top 110, bottom 140 and height 30, share 120
                                    // - 110 = 10; divided by the smaller height 20 that gives 50
                                    // percent, which meets the 40 percent threshold.
                                    if (gLineTop < gLineFragTop)
                                        {
                                        baseHeight = (gLineBottom - gLineFragTop);
                                        percOverlap = (float)((baseHeight / topHeight) * 100.0);
                                        if (percOverlap >= MinOverlapPct)
                                            {
                                            bOverlap = true;
                                            }
                                        }
                                    else
                                        {
                                        baseHeight = (gLineFragBottom - gLineTop);
                                        percOverlap = (float)((baseHeight / topHeight) * 100.0);
                                        if (percOverlap >= MinOverlapPct)
                                            {
                                            bOverlap = true;
                                            }
                                        }
                                    }

                                if (bOverlap == true)  // Add LineFrag into line
                                    {
                                    // Even with vertical overlap, a fragment that shares
                                    // horizontal span with one already in the line is left out, so
                                    // fragments that would sit on top of each other are not placed
                                    // in one line.
                                    if (LineFragNoneOnTop(line, lineFrag2))
                                        {
                                        line.LineFragObjsList.AddLast(lineFrag2);
                                        lineFrag2.HasLine = 1;
                                        line.Text = line.Text + lineFrag2.Text + " ";
                                        line.LineFragCount = line.LineFragCount + 1;
                                        // The line box becomes the union of its fragments' boxes,
                                        // and the g* references follow it.
                                        if (lineFrag2.Rect.nLeft < line.Rect.nLeft)
                                            line.Rect.nLeft = lineFrag2.Rect.nLeft;

                                        if (lineFrag2.Rect.nRight > line.Rect.nRight)
                                            line.Rect.nRight = lineFrag2.Rect.nRight;

                                        if (lineFrag2.Rect.nTop < line.Rect.nTop)
                                            line.Rect.nTop = lineFrag2.Rect.nTop;

                                        if (lineFrag2.Rect.nBottom > line.Rect.nBottom)
                                            line.Rect.nBottom = lineFrag2.Rect.nBottom;

                                        line.Height = line.Rect.nBottom - line.Rect.nTop;
                                        line.Width = line.Rect.nRight - line.Rect.nLeft;
                                        gLineTop = line.Rect.nTop;
                                        gLineBottom = line.Rect.nBottom;
                                        gLineHeight = line.Height;
                                        }
                                    else
                                        {
                                        bOverlap = false;
                                        }
                                    }

                                // Stores HasLine back for a joined fragment; any other fragment is
                                // stored back unchanged.
                                this.lineFragObjs[y] = lineFrag2;
                                }
                            }
                        }

                    this.lineFragObjs[x] = lineFrag;
                    this.lineObjs[this.lineObjsLast] = line;
                    }
                }

            this.lineObjsMax = this.lineObjsLast + 1;
            Array.Resize(ref this.lineObjs, this.lineObjsMax);
            }

        /// <summary>
        /// Returns true when lineFrag's horizontal span is disjoint from every fragment already in
        /// the line, with shared edges counting as disjoint; an empty list also gives true.
        /// Example: a fragment from 100 to 150 next to one from 150 to 200 passes, but one from 100
        /// to 160 fails.
        /// </summary>
        private bool LineFragNoneOnTop(LINESTRCT lineObj, LINEFRAGSTRCT lineFrag)
            {
            bool rc = true;
            LINEFRAGSTRCT frag;
            lineFragStrctListNode current = lineObj.LineFragObjsList.First();

            while (current != null)
                {
                frag = current.Data;

                if (lineFrag.Rect.nRight <= frag.Rect.nLeft ||
                    frag.Rect.nRight <= lineFrag.Rect.nLeft)
                    {
                    rc = true;
                    }
                else
                    {
                    rc = false;
                    break;  // Exit loop
                    }

                current = current.Next;
                }

            return rc;
            }

        /// <summary>
        /// Rebuilds each line's fragment list in ascending left order and regenerates the line text
        /// from it, with one space after each fragment's text. The list is copied into an array
        /// sized by LineFragCount, so that count has to match the list length. The array is
        /// exchange-sorted on nLeft and appended to a new list, which replaces the old one.
        /// </summary>
        private void LineFragsSortInLinesLeftToRight()
            {
            int x, y;
            int cnt;
            LINEFRAGSTRCT[] frag;
            LINEFRAGSTRCT lineFrag;
            LINESTRCT line;

            for (x = 1; x <= this.lineObjsLast; x++)
                {
                line = this.lineObjs[x];
                line.Text = "";

                frag = new LINEFRAGSTRCT[line.LineFragCount];

                cnt = 0;

                lineFragStrctListNode current = this.lineObjs[x].LineFragObjsList.First();

                while (current != null)
                    {
                    frag[cnt] = current.Data;
                    cnt++;

                    current = current.Next;
                    }

                lineFragStrctList lineFrags = new lineFragStrctList();

                for (cnt = 0; cnt < line.LineFragCount; cnt++)
                    {
                    for (y = cnt + 1; y < line.LineFragCount; y++)
                        {
                        if (frag[y].Rect.nLeft < frag[cnt].Rect.nLeft)
                            {
                            lineFrag = frag[cnt];
                            frag[cnt] = frag[y];
                            frag[y] = lineFrag;
                            }
                        }
                    }

                for (cnt = 0; cnt < line.LineFragCount; cnt++)
                    {
                    lineFrags.AddLast(frag[cnt]);
                    line.Text = line.Text + frag[cnt].Text + " ";
                    }

                line.LineFragObjsList = lineFrags;
                this.lineObjs[x] = line;
                }
            }

        /// <summary>
        /// Serializes the lines back into the record format. For each line in array order, each
        /// fragment in list order and each word, it writes one record per character, then a space
        /// record with the word box; after the line it writes a TOK_CHARLINE record with the line
        /// box. Fields are separated by the 0x1 character and each record ends with CR. Example:
        /// one line holding one two-letter word gives 2 + 1 + 1 = 4 records, and the output starts
        /// with 4 and a CR.
        /// </summary>
        public void LinesGet_TOCRRESULTS()
            {
            int x;
            int count = 0;
            LINESTRCT line;
            LINEFRAGSTRCT lineFrag;
            WORDSTRCT word;
            CHARSTRCT chr;

            StringBuilder sb = new StringBuilder();

            for (x = 1; x <= this.lineObjsLast; x++)
                {
                line = this.lineObjs[x];

                lineFragStrctListNode currentLineFrag = line.LineFragObjsList.First();

                while (currentLineFrag != null)
                    {
                    lineFrag = currentLineFrag.Data;

                    wordStrctListNode currentWord = lineFrag.WordObjsList.First();

                    while (currentWord != null)
                        {
                        word = currentWord.Data;

                        charStrctListNode currentChar = word.CharObjsList.First();

                        while (currentChar != null)
                            {
                            chr = currentChar.Data;

                            count = count + 1;
                            // Character fields are written as left, top, right, bottom, then font
                            // number, font height and attributes.
                            sb.AppendFormat("{0}\x1{1}\x1{2}\x1{3}\x1{4}\x1{5}\x1{6}\x1{7}\r",
                                chr.chr, chr.Rect.nLeft, chr.Rect.nTop, chr.Rect.nRight, chr.Rect.nBottom, 
                                chr.FontNumber, chr.FontHeight, chr.FontAttribs);

                            currentChar = currentChar.Next;
                            }

                        count = count + 1;
                        // {5} is used three times, so the last three fields of word and line
                        // records are all 0.
                        sb.AppendFormat("{0}\x1{1}\x1{2}\x1{3}\x1{4}\x1{5}\x1{5}\x1{5}\r", CHAR_SPACE,
                            word.Rect.nLeft, word.Rect.nTop, word.Rect.nRight, word.Rect.nBottom, 0);

                        currentWord = currentWord.Next;
                        }

                    currentLineFrag = currentLineFrag.Next;
                    }

                count = count + 1;
                sb.AppendFormat("{0}\x1{1}\x1{2}\x1{3}\x1{4}\x1{5}\x1{5}\x1{5}\r", TOK_CHARLINE,
                    line.Rect.nLeft, line.Rect.nTop, line.Rect.nRight, line.Rect.nBottom, 0);

                this.lineObjs[x] = line;
                }

            // The count is known only after the walk, so the header is inserted at the front
            // afterwards.
            sb.Insert(0, count.ToString() + CHAR_CR);
            this.gTextOut = sb.ToString();
            }

        /// <summary>
        /// Derives two average line heights and their standard deviations. heights takes each
        /// line's box height plus one. BestHeight estimates the pitch to the next line: when the
        /// distance between consecutive bottom edges is under LineHeightMult times the upper line's
        /// height, the lower line takes that distance, and the upper line, if still unset, takes
        /// the larger of its height and the distance. Otherwise an unset upper line copies the
        /// previous line's BestHeight when their heights differ by less than 20 percent of its own,
        /// or else uses its own height.
        /// </summary>
        public void LinesGetAvgHeight()
            {
            int x;
            int y;

            int High = 0;

            float Height;
            float Height2;

            List<double> bestHeights = new List<double>();
            List<double> heights = new List<double>();

            for (x = 1; x <= this.lineObjsLast; x++)
                {
                y = x + 1;
                heights.Add(this.lineObjs[x].Rect.nBottom - lineObjs[x].Rect.nTop + 1);
                if (y <= this.lineObjsLast)
                    {

                    // Example: line x has bottom 120 and height 20, and the next line's bottom is
                    // 150. The distance 30 is under 20 × 1.9 = 38, so line y gets 30 and line x
                    // gets the larger of 20 and 30, which is 30.
                    Height = lineObjs[y].Rect.nBottom - lineObjs[x].Rect.nBottom;
                    Height2 = (lineObjs[x].Height) * LineHeightMult;
                    if (Height < Height2)
                        {
                        this.lineObjs[y].BestHeight = (int)Height;

                        if (this.lineObjs[x].BestHeight == 0)
                            {
                            if (this.lineObjs[x].Height < (int)Height)
                                {
                                this.lineObjs[x].BestHeight = (int)Height;
                                }
                            else
                                {
                                this.lineObjs[x].BestHeight = this.lineObjs[x].Height;
                                }
                            }
                        }
                    else
                        {
                        if (this.lineObjs[x].BestHeight == 0)
                            {
                            if (x > 1)
                                {
                                // Example: heights 22 and 20 differ by 2, which is about 9 percent
                                // of 22 and under 20, so the previous line's BestHeight is copied.
                                float Diff = this.lineObjs[x].Height - this.lineObjs[x - 1].Height;

                                Diff = Math.Abs(Diff);
                                Diff = Diff / this.lineObjs[x].Height;
                                Diff = Diff * 100;
                                if (Diff < 20)
                                    {
                                    this.lineObjs[x].BestHeight = this.lineObjs[x - 1].BestHeight;
                                    }
                                else
                                    {
                                    this.lineObjs[x].BestHeight = this.lineObjs[x].Height;
                                    }
                                }
                            else
                                {
                                this.lineObjs[x].BestHeight = this.lineObjs[x].Height;
                                }
                            }
                        }
                    }


                // The last line never enters the branch above, so it contributes whatever
                // BestHeight it already holds, which may be 0.
                bestHeights.Add(this.lineObjs[x].BestHeight);

                if (High < this.lineObjs[x].Rect.nBottom)
                    High = this.lineObjs[x].Rect.nBottom;
                }

            // After the loop x is lineObjsLast + 1, so x > 1 means there is at least one line;
            // this also keeps the averages from dividing by an empty list.
            if (x > 1)
                {
                AvgLineHeight = (int)getAverage(bestHeights);
                AvgLineHeight_StdDev = (float)getStandardDeviation(bestHeights);
                AvgLineHeightNoPadding = (int)getAverage(heights);
                AvgLineHeightNoPadding_StdDev = (float)getStandardDeviation(heights);
                }
            else
                {
                AvgLineHeight = 0;
                AvgLineHeight_StdDev = 0;
                AvgLineHeightNoPadding = 0;
                AvgLineHeightNoPadding_StdDev = 0;
                }
            }

        /// <summary>
        /// Estimates how many blank lines separate each line from the next by dividing the vertical
        /// gap by AvgLineHeight and rounding. It does nothing until LinesGetAvgHeight has produced
        /// a positive average. The last line always gets 0.
        /// </summary>
        public void LinesGetBlankLinesBelow()
            {
            int x, y;
            int Diff;
            float PelDiff = 0;
            LINESTRCT line;

            if (AvgLineHeight > 0)
                {

                for (x = 1; x <= this.lineObjsLast; x++)
                    {
                    line = this.lineObjs[x];
                    line.NumBlankLinesBelow = 0;

                    y = x + 1;
                    if (y <= this.lineObjsLast)
                        {
                        Diff = this.lineObjs[y].Rect.nTop - line.Rect.nBottom;
                        PelDiff = (float)Diff / AvgLineHeight;
                        // Math.Round with no mode rounds halves to even: with an average of 30, a
                        // gap of 45 gives 1.5 and becomes 2, while a gap of 15 gives 0.5 and
                        // becomes 0. Lines that overlap give a negative gap and a count of 0 or
                        // less.
                        PelDiff = (float)Math.Round(PelDiff, 0);
                        line.NumBlankLinesBelow = (int)PelDiff;
                        }

                    this.lineObjs[x] = line;
                    }
                }
            }

        /// <summary>
        /// Rebuilds each line's text with spaces in front of words so that words land near their
        /// horizontal positions. The cursor restarts at 0 for each line and PadWord advances it
        /// word by word. Fragments, and then their words, are walked in list order, so
        /// left-to-right order is assumed.
        /// </summary>
        public void LinesAddSpaces()
            {
            int x;
            int cursorPos;

            string PaddedWord;

            WORDSTRCT word;
            LINEFRAGSTRCT lineFrag;
            LINESTRCT line;

            for (x = 1; x <= this.lineObjsLast; x++)
                {
                cursorPos = 0;

                line = this.lineObjs[x];
                line.Text = "";

                lineFragStrctListNode currentLineFrag = line.LineFragObjsList.First();

                while (currentLineFrag != null)
                    {
                    lineFrag = currentLineFrag.Data;

                    wordStrctListNode currentWord = lineFrag.WordObjsList.First();

                    while (currentWord != null)
                        {
                        word = currentWord.Data;
                        PaddedWord = PadWord(ref cursorPos, word.Text, word.Rect);

                        line.Text = line.Text + PaddedWord;

                        currentWord = currentWord.Next;
                        }

                    currentLineFrag = currentLineFrag.Next;
                    }

                this.lineObjs[x] = line;
                }
            }

        /// <summary>
        /// Pads only when the measured word width is smaller than the word box width plus the gap
        /// from the cursor; the padding grows one space at a time until its measured width reaches
        /// the gap, so it holds at least one space. Text is measured in the form's font with
        /// TextRenderer and compared directly with the box coordinates. An empty word returns an
        /// empty string and leaves the cursor unchanged.
        /// </summary>
        public string PadWord(ref int cursorPos, string wordText, RECTSTRCT rect)
            // Return the padded word as return value...  Pass the wordText in wordText.
            // This holds and returns a cursor position...meaning, how far
            // across the PaddedWord are we?  In other words, how much padding so far?  Since
            // we're always workin left to right on the same line, and the Rect.nLeft of
            // a word gets passed in the rect parameter, we can calculate
            // if padding is needed, and if so, how much.
            {
            string Rc = "";
            string HoldStr;

            int i = 0;
            int padSize = 0;

            if (wordText != "")
                {
                // Example: with cursor 0, a box with left 50 and right 80, and a word measuring
                // 25, padSize is 50 and 25 < 30 + 50. Spaces are added until they measure at least
                // 50; if that takes a string measuring 52, the cursor moves to 52 + 25 = 77.
                padSize = rect.nLeft - cursorPos;

                int fontSize = rect.nRight - rect.nLeft;

                Size txtSize1 = TextRenderer.MeasureText(wordText, this.gFrm.Font);

                if (txtSize1.Width < (fontSize + padSize))
                    {
                    HoldStr = " ";

                    Size txtSize2 = TextRenderer.MeasureText(HoldStr, this.gFrm.Font);

                    // A gap of zero or less still keeps the initial single space.
                    while (txtSize2.Width < padSize)
                        {
                        HoldStr = HoldStr + " ";
                        txtSize2 = TextRenderer.MeasureText(HoldStr, gFrm.Font);
                        }

                    Rc = HoldStr + wordText;
                    cursorPos = cursorPos + (txtSize2.Width + txtSize1.Width);
                    }
                else
                    {
                    Rc = wordText;
                    cursorPos = cursorPos + txtSize1.Width;
                    }
                }

            return Rc;
            }

        /// <summary>
        /// Builds page text from each line's Text, ending every line with CRLF and adding
        /// NumBlankLinesBelow empty lines after it; a count of zero or less adds none. It
        /// overwrites gTextOut, including any records written by LinesGet_TOCRRESULTS.
        /// </summary>
        public void LinesGetPageText()
            {
            int x;

            this.gTextOut = "";

            for (x = 1; x <= this.lineObjsLast; x++)
                {
                this.gTextOut = this.gTextOut + this.lineObjs[x].Text + CHAR_CRLF;

                for (int b = 1; b <= this.lineObjs[x].NumBlankLinesBelow; b++)
                    {
                    this.gTextOut = this.gTextOut + CHAR_CRLF;
                    }
                }
            }


        /// <summary>
        /// Population standard deviation, computed as the mean of squares minus the squared mean.
        /// Example: {2, 4} has mean 3 and mean of squares 10, so the result is sqrt(10 - 9) = 1. An
        /// empty list gives NaN.
        /// </summary>
        private double getStandardDeviation(List<double> doubleList)
            {
            double average = getAverage(doubleList);
            double sumOfDerivation = 0.0;

            foreach (double value in doubleList)
                {
                sumOfDerivation +=
                    value * value;
                }

            double sumOfDerivationAverage =
                sumOfDerivation / doubleList.Count;

            return Math.Sqrt(sumOfDerivationAverage - (average * average));
            }
        /// <summary>
        /// Arithmetic mean; an empty list gives NaN because 0.0 / 0 is not a number.
        /// </summary>
        private double getAverage(List<double> doubleList)
            {
            double sum = 0.0;

            foreach (double value in doubleList)
                {
                sum += value;
                }

            return sum / doubleList.Count;
            }

        /// <summary>
        /// True when target lies within reference ± range with both ends inclusive; for example, 9
        /// and 11 both pass for reference 10 and range 1.
        /// </summary>
        private bool inRange(float target, float reference, float range)
            {
            bool Rc = false;

            if (target <= reference + range && target >= reference - range)
                Rc = true;

            return Rc;
            }

        /// <summary>
        /// Same test with the band given as a percent of reference: target 105 against reference
        /// 100 at 5 percent passes, and 106 does not.
        /// </summary>
        private bool inRangePct(float target, float reference, float percentRange)
            {
            bool Rc = false;

            float Range = (percentRange / 100) * reference;

            if (target <= reference + Range && target >= reference - Range)
                Rc = true;

            return Rc;
            }

    }
}
