using System.Drawing;
using System.Linq;
using Xunit;

namespace TalraBex.Tests
{
    public class BitmapAnalyzerTests
    {
        private static BitmapAnalyzer Analyze(Bitmap page)
        {
            BitmapAnalyzer analyzer = new BitmapAnalyzer(page);
            analyzer.Analyze();
            return analyzer;
        }

        /// <summary>
        /// Slot 0 of charObjs holds no shape; the shapes fill slots 1 through charObjectsLast, so
        /// slot 0 is skipped and charObjectsLast slots are taken.
        /// </summary>
        private static CHAROBJECT[] Shapes(BitmapAnalyzer analyzer)
        {
            int last = Page.Field<int>(analyzer, "charObjectsLast");
            return Page.Field<CHAROBJECT[]>(analyzer, "charObjs").Skip(1).Take(last).ToArray();
        }

        /// <summary>
        /// Single throws when no shape, or more than one, has its corner there, so every box on a
        /// test page needs a corner of its own.
        /// </summary>
        private static int ShapeType(BitmapAnalyzer analyzer, int left, int top)
        {
            // Shapes keep 1-based boxes.
            return Shapes(analyzer).Single(s => s.Rect.nLeft == left + 1 && s.Rect.nTop == top + 1).ObjType;
        }

        [Fact]
        public void TwoSeparateBlobsAreTwoShapesAndALongBarIsAnHLine()
        {
            BitmapAnalyzer analyzer = Analyze(Page.Make(400, 200,
                new Rectangle(20, 20, 20, 30), new Rectangle(60, 20, 20, 30), new Rectangle(20, 100, 200, 3)));

            CHAROBJECT[] shapes = Shapes(analyzer);
            Assert.Equal(3, shapes.Length);
            // Every box here covers 600 pixels (20 by 30, and 200 by 3 for the bar), so this holds
            // whichever shape comes first.
            Assert.Equal(600, shapes[0].Width * shapes[0].Height);
            Assert.Equal(BitmapAnalyzer.cTypeHLine, ShapeType(analyzer, 20, 100));
        }

        [Fact]
        public void TypingSortsNoiseRulesSmallTextTextSizesAndGraphics()
        {
            BitmapAnalyzer analyzer = Analyze(Page.Make(1200, 900, Page.Join(
                Page.Row(20, 20, 20, 30, Enumerable.Repeat(10, 29).ToArray()),
                new[] {
                    new Rectangle(20, 100, 2, 2),     // noise
                    new Rectangle(60, 100, 200, 3),   // HLine
                    new Rectangle(300, 100, 3, 200),  // VLine
                    new Rectangle(400, 100, 6, 8),    // small text
                    new Rectangle(500, 100, 20, 30),  // text
                    new Rectangle(540, 100, 20, 120), // text twice the average height (51)
                    new Rectangle(600, 100, 400, 400),// graphics
                    new Rectangle(1100, 100, 40, 300) // text five times the average height
                })));

            Assert.Equal(BitmapAnalyzer.cTypeNoise, ShapeType(analyzer, 20, 100));
            Assert.Equal(BitmapAnalyzer.cTypeHLine, ShapeType(analyzer, 60, 100));
            Assert.Equal(BitmapAnalyzer.cTypeVLine, ShapeType(analyzer, 300, 100));
            Assert.Equal(BitmapAnalyzer.cTypeSmallText, ShapeType(analyzer, 400, 100));
            Assert.Equal(BitmapAnalyzer.cTypeText, ShapeType(analyzer, 500, 100));
            Assert.Equal(BitmapAnalyzer.cTypeText_2X, ShapeType(analyzer, 540, 100));
            Assert.Equal(BitmapAnalyzer.cTypeText_5X, ShapeType(analyzer, 1100, 100));
            Assert.Equal(BitmapAnalyzer.cTypeGraph, ShapeType(analyzer, 600, 100));
        }

        [Fact]
        public void ProcessImageFindsTheShapesLinesFragmentsAndWordsOfAPage()
        {
            BitmapAnalyzer analyzer = Analyze(Page.Make(1000, 400, Page.Join(
                Page.Row(100, 100, 20, 30, 5, 5, 33, 5, 5),   // two words
                Page.Row(100, 200, 20, 30, 5, 5),             // a word ...
                Page.Row(600, 200, 20, 30, 5),                // ... and a fragment far to its right
                new[] { new Rectangle(100, 300, 600, 3) })));

            // The rows give 6, 3 and 2 boxes; with the rule that makes 12 shapes. Only the two
            // text rows count as lines: the rule adds none.
            Assert.Equal(12, Page.Field<int>(analyzer, "charObjectsLast"));
            Assert.Equal(2, Page.Field<int>(analyzer, "lineObjsLast"));
            // Row one is one fragment, row two splits into the word and the far fragment. That
            // gives 3 fragments and 4 words.
            Assert.Equal(3, Page.Field<int>(analyzer, "lineFragObjsLast"));
            Assert.Equal(4, Page.Field<int>(analyzer, "wordObjsLast"));
        }

        [Fact]
        public void ShapesShareALineOnlyWhenTheirRowsOverlapEnough()
        {
            // Beside a 30 high seed: 20% of a 20 high shape overlaps it, then 70%.
            BitmapAnalyzer apart = Analyze(Page.Make(400, 300,
                new Rectangle(100, 100, 20, 30), new Rectangle(140, 125, 20, 20)));
            BitmapAnalyzer merged = Analyze(Page.Make(400, 300,
                new Rectangle(100, 100, 20, 30), new Rectangle(140, 115, 20, 20)));

            Assert.Equal(2, Page.Field<int>(apart, "lineObjsLast"));
            Assert.Equal(1, Page.Field<int>(merged, "lineObjsLast"));
        }

        [Fact]
        public void AFragmentEndsAtAGapOfFiveAverageWidths()
        {
            // The boxes are 10 wide, so five widths is 50. The gap of 49 keeps the first row
            // whole, and the gap of 50 splits the second.
            BitmapAnalyzer analyzer = Analyze(Page.Make(800, 300, Page.Join(
                Page.Row(20, 100, 10, 14, 4, 49, 4),
                Page.Row(20, 200, 10, 14, 4, 50, 4))));

            LINEFRAGOBJECT[] frags = Page.Field<LINEFRAGOBJECT[]>(analyzer, "lineFragObjs");
            Assert.Equal(3, Page.Field<int>(analyzer, "lineFragObjsLast"));
            // Tops are 1-based: the rows drawn at 100 and 200 read 101 and 201.
            Assert.Equal(new[] { 101, 201, 201 }, frags.Skip(1).Select(f => f.Rect.nTop).OrderBy(t => t));
        }

        [Fact]
        public void AWordEndsAtAGapAboveOneAndThreeQuartersOfTheAverageGap()
        {
            // Average gaps 5 and 5.5: the gap of 8 stays under 8.75, the gap of 10 passes 9.625.
            BitmapAnalyzer analyzer = Analyze(Page.Make(800, 300, Page.Join(
                Page.Row(20, 100, 10, 14, 4, 4, 8, 4),
                Page.Row(20, 200, 10, 14, 4, 4, 10, 4))));

            WORDOBJECT[] words = Page.Field<WORDOBJECT[]>(analyzer, "wordObjs");
            Assert.Equal(3, Page.Field<int>(analyzer, "wordObjsLast"));
            Assert.Equal(new[] { 101, 201, 201 }, words.Skip(1).Select(w => w.Rect.nTop).OrderBy(t => t));
        }
    }
}
