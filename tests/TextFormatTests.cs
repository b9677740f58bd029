using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace TalraBex.Tests
{
    public class TextFormatTests
    {
        /// <summary>
        /// OCR character records, as the engine hands them over: each character 20 pixels wide (30 high unless told) on
        /// a 25 pixel pitch, a ' ' record after each word and a line record after each line.
        /// </summary>
        private class Records
        {
            private readonly StringBuilder sb = new StringBuilder();
            private int count;

            public Records Word(string text, int left, int top, int height = 30, bool space = true)
            {
                foreach (char c in text)
                {
                    // Right and bottom are inclusive: a 20 wide character ends at left + 19.
                    Add(c, left, top, left + 19, top + height - 1);
                    left += 25;
                }
                // The space record is one pixel wide and sits where the next character would
                // start.
                if (space) Add(' ', left, top, left, top + height - 1);
                return this;
            }

            public Records Line()
            {
                // The line record carries no box, only zeros.
                Add('\x2', 0, 0, 0, 0);
                return this;
            }

            private void Add(char c, int left, int top, int right, int bottom)
            {
                sb.Append(c).Append('\x1').Append(left).Append('\x1').Append(top).Append('\x1').Append(right)
                  .Append('\x1').Append(bottom).Append("\x1" + "30\x1" + "0\x1" + "0\r");
                count++;
            }

            public override string ToString()
            {
                // The record count comes first, on a line of its own, as the engine gives it.
                return count + "\r" + sb;
            }
        }

        private static string[] Lines(string text)
        {
            return text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string Plain(string chars)
        {
            using (Form form = new Form())
            {
                return new clsTextFormat().FormatTextPlain(form, chars, 300);
            }
        }

        [Fact]
        public void PlainTextKeepsLinesInPageOrderAndTheWideGap()
        {
            // The lines are handed over bottom one first; the output must still put "Hello world"
            // first.
            string chars = new Records().Word("Second", 100, 200).Word("far", 1500, 200).Line()
                                        .Word("Hello", 100, 100).Word("world", 250, 100).Line().ToString();

            string[] lines = Lines(Plain(chars));

            Assert.Equal(2, lines.Length);
            Assert.Equal("Hello world", lines[0]);
            // "Second" ends near x 250 and "far" starts at 1500, so the gap must come out as many
            // spaces.
            Assert.Matches("^Second {20,}far$", lines[1]);
        }

        [Fact]
        public void RtfHoldsTheWordsAndThePaperSizeOfTheBitmap()
        {
            string chars = new Records().Word("Hello", 100, 100).Word("world", 250, 100).Line()
                                        .Word("Second", 100, 200).Line().ToString();
            using (Form form = new Form())
            using (Bitmap page = Page.Make(2550, 3300))
            {
                string rtf = new clsTextFormat().FormatTextRtf(form, chars, page);

                Assert.StartsWith("{\\rtf1", rtf);
                // 2550 by 3300 pixels at 300 dpi is 8.5 by 11 inches; at 1440 twips an inch that
                // is 12240 by 15840.
                Assert.Contains("\\paperw12240\\paperh15840", rtf);
                Assert.Matches("Hello +world", rtf);
                Assert.Contains("Second", rtf);
            }
        }

        [Fact]
        public void FragmentsOnOneRowMergeIntoALineUnlessOneLiesOnTopOfAnother()
        {
            string beside = new Records().Word("came", 100, 100).Line().Word("home", 900, 100).Line()
                                         .Word("soon", 100, 200).Line().ToString();
            // "near" starts at 150, 105 inside the box of "came" (100 to 197 wide), so the two
            // must stay apart and give 3 lines.
            string onTop = new Records().Word("came", 100, 100).Line().Word("near", 150, 105).Line()
                                        .Word("soon", 100, 200).Line().ToString();

            Assert.Matches("^came +home$", Lines(Plain(beside))[0]);
            Assert.Equal(3, Lines(Plain(onTop)).Length);
        }

        [Fact]
        public void AverageLineHeightCountsEveryLineSoAOneLinePageIsLaidOut()
        {
            string chars = new Records().Word("one", 100, 100, 30).Line().Word("two", 100, 200, 40).Line()
                                        .Word("three", 100, 300, 80).Line().ToString();
            using (Form form = new Form())
            {
                clsTextFormat format = new clsTextFormat();
                format.FormatTextPlain(form, chars, 300);

                // The heights 30, 40 and 80 average to 150 / 3 = 50.
                Assert.Equal(50, Page.Field<int>(format, "AvgLineHeightNoPadding"));
            }
            // Laid out, the line has no trailing space record.
            Assert.Matches("^Only +one$", Assert.Single(Lines(Plain(new Records().Word("Only", 100, 100).Word("one", 250, 100).Line().ToString()))));
        }

        [Fact]
        public void ALineRecordEndsAWordThatNoSpaceEnded()
        {
            string chars = new Records().Word("ab", 100, 100, space: false).Line()
                                        .Word("cd", 600, 200, space: false).Line().ToString();
            using (Form form = new Form())
            using (Bitmap page = Page.Make(2550, 3300))
            {
                // The fourth argument is the average line height. "cd" at x 600 must come after
                // leading spaces on a later line.
                Assert.Matches("\nab\r\n(\r\n)* +cd$", new clsTextFormatPlain().FormatText(form, chars, 300, 30));
                Assert.Matches(@"ab\\par\r\n(\\par\r\n)* +cd}$", new clsTextFormatRtf().FormatText(form, chars, page, 30));
            }
        }

        [Fact]
        public void RtfLaysOutCharacterCode255AndAPageNarrowerThanItsText()
        {
            string chars = new Records().Word("\u00ff", 100, 100).Word("Hello", 150, 100).Word("world", 300, 100).Line()
                                        .Word("Second", 100, 200).Line().ToString();
            using (Form form = new Form())
            using (Bitmap narrow = Page.Make(100, 400))
            {
                string rtf = new clsTextFormat().FormatTextRtf(form, chars, narrow);

                Assert.Matches(@"\\u255\? +Hello +world\\par", rtf);
            }
        }

        [Fact]
        public void ALineOfUntrustedCharactersLeavesThePageScaleAndFontAlone()
        {
            // Laid out, the line of 1s is wider than the 400 pixel page; it is left out of the page's scale.
            string chars = new Records().Word("1111", 100, 100).Word("1111", 225, 100).Word("1111", 350, 100)
                                        .Word("1111", 475, 100).Line().Word("ab", 100, 200).Line().ToString();
            using (Form form = new Form())
            using (Bitmap page = Page.Make(400, 400))
            {
                // \fs20 is 20 half-points, a 10 point font.
                Assert.Contains("\\fs20 ", new clsTextFormat().FormatTextRtf(form, chars, page));
            }
        }

        [Fact]
        public void LoadResultsMakesCoordinatesZeroBasedWithInclusiveSizes()
        {
            clsTextFormatPlain plain = new clsTextFormatPlain();
            clsTextFormatRtf rtf = new clsTextFormatRtf();
            string chars = new Records().Word("a", 10, 20).ToString();

            Assert.True(plain.LoadResults(chars));
            Assert.True(rtf.LoadResults(chars));
            clsTextFormatPlain.TOCRRESULTSITEM p = Page.Field<clsTextFormatPlain.TOCRRESULTS>(plain, "Results").Item[0];
            clsTextFormatRtf.TOCRRESULTSITEM r = Page.Field<clsTextFormatRtf.TOCRRESULTS>(rtf, "Results").Item[0];
            // "a" drawn at 10..29 across and 20..49 down reads as XPos 9, YPos 19 (zero-based),
            // XDim 20 and YDim 30 (inclusive counts).
            Assert.Equal(new[] { 9, 19, 20, 30 }, new int[] { p.XPos, p.YPos, p.XDim, p.YDim });
            Assert.Equal(new[] { 9, 19, 20, 30 }, new int[] { r.XPos, r.YPos, r.XDim, r.YDim });
            // Empty results don't load.
            Assert.False(plain.LoadResults(""));
        }

        [Fact]
        public void BadCharsAreOffHeightOrOutsideTheTrustedLetters()
        {
            // Heights 30 (in range of 30 +- 15), then 60.
            string chars = new Records().Word("al", 10, 20).Word("a", 100, 20, 60).ToString();
            clsTextFormatPlain plain = new clsTextFormatPlain();
            clsTextFormatRtf rtf = new clsTextFormatRtf();
            plain.LoadResults(chars);
            rtf.LoadResults(chars);

            // Index 0 is the 30 high 'a', 1 the 'l', 2 the space record and 3 the 60 high 'a';
            // only the first is good.
            Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { plain.isBadChar(30, 0), plain.isBadChar(30, 1), plain.isBadChar(30, 2), plain.isBadChar(30, 3) });
            Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { rtf.isBadChar(30, 0), rtf.isBadChar(30, 1), rtf.isBadChar(30, 2), rtf.isBadChar(30, 3) });
        }

        [Fact]
        public void WithNoWordToMeasureTheCharactersComeRawWithLineBreaks()
        {
            string chars = new Records().Word("Hello", 100, 100).Word("world", 250, 100).Line()
                                        .Word("Second", 100, 200).Line().ToString();
            using (Form form = new Form())
            {
                // Against an average line height of 1000 pixels every character is bad.
                string text = new clsTextFormatPlain().FormatText(form, chars, 300, 1000);

                // The raw text keeps each space record, so every line ends in a space before its
                // break.
                Assert.Equal("Hello world \r\nSecond \r\n", text);
            }
        }
    }
}
