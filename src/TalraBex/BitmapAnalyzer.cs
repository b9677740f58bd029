/*
 * Finds connected ink shapes in a scanned page bitmap and groups them into text lines, line
 * fragments and words. The constructor copies the source into a 24-bit bitmap. Analyze locks that
 * copy and runs the stages in a fixed order, each reading the arrays the previous one filled:
 * shapes are gathered and measured, sized against the page average and typed, joined into lines by
 * vertical overlap, split into fragments at wide gaps, and split again into words at gaps above
 * the fragment's average spacing. ObjectGet builds one shape by flood fill. Every collection is a
 * 1-based array with slot 0 unused, a Last counter for the highest used slot and a Max counter for
 * capacity. Entries are value types, so list members are copies, and any flag a later stage reads
 * is written back into charObjs by Index.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;

namespace TalraBex
{
    internal partial class BitmapAnalyzer
    {
        public const int BaseResolution = 300; // 300 DPI resolution
        public const int kMinWidthConst = 3;   // minimum width (in pixels) at 300 DPI
        public const int kMinHeightConst = 3;  // minimum height (in pixels) at 300 DPI
        /// <summary>
        /// Shape-to-line ratio. A shape at least 10 times wider than tall, or taller than wide, is
        /// a line. A text shape more than 10 times the average text size in either dimension
        /// becomes a graphic.
        /// </summary>
        public const int lineObjMult = 10;
        /// <summary>
        /// Minimum vertical overlap, as a percentage of the shorter height, for a shape to join a
        /// line in LinesGetPass_01 and LinesGetPass_03.
        /// </summary>
        public const int CharVariancePct = 60;
        /// <summary>
        /// Minimum overlap percentage for merging two lines in LinesGetPass_02 when neither height
        /// is PunctuationMarkRatio times the other.
        /// </summary>
        public const int LineVariancePct = 45;
        /// <summary>
        /// When one line is at least this many times taller than the other, PunctuationVariancePct
        /// applies instead of LineVariancePct.
        /// </summary>
        public const double PunctuationMarkRatio = 2.0;
        public const int PunctuationVariancePct = 40;
        public const double CharOverlapPct = 30.0;
        /// <summary>
        /// A gap of at least this many average shape widths splits a line into fragments. With an
        /// average width of 12 the limit is 60 pixels.
        /// </summary>
        public const int FragSpaceMult = 5;
        /// <summary>
        /// Used as a fraction, not a percentage: WordsGet splits words at gaps above 1.75 times the
        /// fragment's average gap.
        /// </summary>
        public const float FragSpaceStdDevPct = 0.75F;
        public const int CLR_MIN = 400000;
        public const int CLR_MAX = 16777210;
        /// <summary>
        /// Shape types. Their numeric order matters: values up to cTypeText are treated as ordinary
        /// text when lines are built, and any larger value is left for LinesGetPass_03.
        /// </summary>
        public const int cTypeNone = 0;
        public const int cTypeSmallText = 1;
        public const int cTypeText = 2;
        public const int cTypeText_2X = 3;
        public const int cTypeText_3X = 4;
        public const int cTypeText_4X = 5;
        public const int cTypeText_5X = 6;
        public const int cTypeNoise = 7;
        public const int cTypeGraph = 8;
        public const int cTypeVLine = 9;
        public const int cTypeHLine = 10;
        public const int cTypeBox = 11;
        /// <summary>
        /// Issue flag written onto charObjs entries whose box touches or overlaps the next shape in
        /// a fragment. WordsGet reads it back.
        /// </summary>
        public const int cIssueNone = 0;
        public const int cIssueOverlapsNeighbor = 1;
        public const byte RGB_WHITE = 255;
        /// <summary>
        /// Growth step for charObjs: when a new shape reaches the capacity, 5000 more slots are
        /// added.
        /// </summary>
        public const int CHAROBJECTS_INC = 5000;
        public bool objShowAll = true;
        public bool objNoiseShow = true;
        public bool objGraphicsShow = true;
        public bool objVlineShow = true;
        public bool objHLineShow = true;
        public bool objBoxShow = true;
        public bool objSmallTextShow = true;
        public bool objRegTextShow = true;
        public bool objText2XShow = true;
        public bool objText3XShow = true;
        public bool objText4XShow = true;
        public bool objText5XShow = true;
        public bool ObjIssueOverlapShow = true;
        /// <summary>
        /// Matches one pixel of a 24-bit GDI+ bitmap, which stores its bytes in blue, green, red
        /// order, so a pointer cast in PixelAt maps the fields directly onto memory.
        /// sizeof(PixelData) is 3.
        /// </summary>
        private struct PixelData
        {
            public byte Blue, Green, Red;

        }
        /// <summary>
        /// Lock state: _bitmapData and pBase are set by LockBitmap and cleared by UnlockBitmap, and
        /// pBase is usable only between the two calls.
        /// </summary>
        private BitmapData _bitmapData = null;
        private unsafe byte* pBase = null;
        private Bitmap _bitmap = null;
        public Bitmap Bitmap
        {
            get { return _bitmap; }
        }

        /// <summary>
        /// Resolution of the source scan, saved before the constructor changes it. Analyze scales
        /// the noise limits by it.
        /// </summary>
        private float ImgHRes = 0f;
        private float ImgVRes = 0f;
        /// <summary>
        /// Noise size limits in pixels for this image, derived in Analyze from kMinWidthConst and
        /// kMinHeightConst.
        /// </summary>
        private int kMinWidth = 0;
        private int kMinHeight = 0;
        /// <summary>
        /// Half the average shape size, set by ObjectsGetCharMins. Shapes within both limits become
        /// cTypeSmallText.
        /// </summary>
        private int CharMinWidth = 0;
        private int CharMinHeight = 0;
        /// <summary>
        /// Pixel grids. pixArray holds the values tested against RGB_WHITE. pixObjInlist marks
        /// pixels already queued by a flood fill. pixObjIndex maps a position to its pixObj entry.
        /// </summary>
        private byte[,] pixArray = null;
        private int pixArrayRows = 0;
        private int pixArrayCols = 0;
        private byte[,] pixObjInlist = null;
        private int[,] pixObjIndex = null;
        /// <summary>
        /// One entry per pixel object. Propagated marks entries whose neighbours have already been
        /// examined.
        /// </summary>
        PIXOBJECT[] pixObj = null;
        private int pixObjsMax = 0;
        private int pixColorIndex = 0;
        /// <summary>
        /// Shapes, 1-based. charObjectsLast is the highest used slot and charObjectsMax the
        /// capacity.
        /// </summary>
        CHAROBJECT[] charObjs = null;
        private int charObjectsLast = 0;
        private int charObjectsMax = 0;
        /// <summary>
        /// Results of the grouping stages, all 1-based, each with a Last and a Max counter. A line
        /// slot whose Index is 0 has been absorbed by another line.
        /// </summary>
        WORDOBJECT[] wordObjs = null;
        LINEFRAGOBJECT[] lineFragObjs = null;
        LINEOBJECT[] lineObjs = null;
        private int wordObjsLast = 0;
        private int wordObjsMax = 0;
        private int lineFragObjsLast = 0;
        private int lineFragObjsMax = 0;
        private int lineObjsLast = 0;
        private int lineObjsMax = 0;
        /// <summary>
        /// Work queue for ObjectGet's flood fill, 1-based. pixelInCharIndex is the next entry to
        /// process and pixelInCharCount the last entry queued. pixelInCharSize is the capacity and
        /// pixelInCharInc the growth step.
        /// </summary>
        private int[] pixelInCharValues = null;
        private int pixelInCharIndex = 0;
        private int pixelInCharCount = 0;
        private int pixelInCharInc = 0;
        private int pixelInCharSize = 0;
        /// <summary>
        /// Average shape size. ObjectsGetCharMins sets it, and ObjectsGetTypes then recomputes it
        /// from plain text shapes only.
        /// </summary>
        int gAvgWidth = 0;
        int gAvgHeight = 0;
        /// <summary>
        /// Per-type counts filled by ObjectsGetTypes.
        /// </summary>
        int cTypeNoise_Count = 0;
        int cTypeGraph_Count = 0;
        int cTypeVLine_Count = 0;
        int cTypeHLine_Count = 0;
        int cTypeSmallText_Count = 0;
        int cTypeText_Count = 0;
        int cTypeText_2X_Count = 0;
        int cTypeText_3X_Count = 0;
        int cTypeText_4X_Count = 0;
        int cTypeText_5X_Count = 0;
        private static Random rColor = new Random();
        /// <summary>
        /// Drawing onto a new Format24bppRgb bitmap of the same pixel size converts any source
        /// format to the 3-byte layout that PixelData and PixelAt assume. The copy, not b, is what
        /// LockBitmap locks. When b is null nothing is set and Bitmap returns null.
        /// </summary>
        public unsafe BitmapAnalyzer(Bitmap b)
        {
            if (b != null)
            {
                ImgHRes = b.HorizontalResolution;
                ImgVRes = b.VerticalResolution;
                // The source resolution is set to 96 DPI for the draw, so that DrawImage at a
                // point copies pixels one to one instead of scaling by physical size. The last two
                // lines then restore the original resolution on both bitmaps, so the DPI used by
                // Analyze still reflects the scan.
                b.SetResolution(96f, 96f);
                Bitmap b2 = new Bitmap(b.Size.Width, b.Size.Height, PixelFormat.Format24bppRgb);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b2);
                g.DrawImage(b, new Point(0, 0));                
                _bitmap = b2;
                g.Dispose();
                _bitmap.SetResolution(ImgHRes, ImgVRes);
                b.SetResolution(ImgHRes, ImgVRes);
            }
        }

        public unsafe void LockBitmap()
        {
            // Locks the whole image in its own 24-bit format for reading and writing. UnlockBitmap
            // must release the lock before the bitmap is used elsewhere or locked again.
            _bitmapData = _bitmap.LockBits(new Rectangle(0, 0, _bitmap.Width, _bitmap.Height),
                                           ImageLockMode.ReadWrite,
                                           _bitmap.PixelFormat);
            pBase = (byte *)_bitmapData.Scan0.ToPointer();
        }

        public unsafe void UnlockBitmap()
        {
            _bitmap.UnlockBits(_bitmapData);
            _bitmapData = null;
            pBase = null;
        }

        /// <summary>
        /// Each row starts Stride bytes after the previous one. Stride can exceed Width * 3 because
        /// GDI+ pads rows to a multiple of 4 bytes. Example: a width of 10 gives 30 bytes of pixels
        /// and a stride of 32, so (2, 1) is at offset 32 + 6 = 38. The bitmap must be locked and x,
        /// y must lie inside it.
        /// </summary>
        private unsafe PixelData* PixelAt(int x, int y)
        {
            return (PixelData *)(pBase + y * _bitmapData.Stride + x * sizeof(PixelData));
        }

        /// <summary>
        /// Writes only the three colour bytes. The bitmap must be locked.
        /// </summary>
        public unsafe void SetPixel(int x, int y, Color c)
        {
            PixelData* data = PixelAt(x, y);
            data->Red = c.R;
            data->Green = c.G;
            data->Blue = c.B;
        }

        public unsafe Color GetPixel(int x, int y)
        {
            PixelData* data = PixelAt(x, y);
            // FromArgb with three components gives an opaque colour with alpha 255.
            return Color.FromArgb(data->Red, data->Green, data->Blue);
        }

        /// <summary>
        /// Runs the whole pipeline between LockBitmap and UnlockBitmap. Each stage reads what the
        /// previous one wrote, so the call order here must be kept.
        /// </summary>
        public void Analyze()
        {
            LockBitmap();
            double ratioHRes = (this.ImgHRes / BaseResolution);
            double ratioVRes = (this.ImgVRes / BaseResolution);
            // Scales the 300 DPI noise limits to the scan, truncating toward zero. At 600 DPI the
            // ratio is 2 and kMinWidth is 6. At 96 DPI it is 3 * 0.32 = 0.96, which truncates to
            // 0, so no shape can be small enough to count as noise.
            kMinWidth = (int)(kMinWidthConst * ratioHRes);
            kMinHeight = (int)(kMinHeightConst * ratioVRes);

            gAvgWidth = 0;
            gAvgHeight = 0;
            // The grid size follows the locked bitmap, and the neighbour tests in ObjectGet
            // compare against these values.
            pixArrayRows = _bitmapData.Height;
            pixArrayCols = _bitmapData.Width;
            pixColorIndex = 0;
            // Setting each array to null with zero counters makes the next Array.Resize allocate a
            // fresh array, so results from an earlier Analyze call do not carry over.
            charObjs = null;
            charObjectsLast = 0;
            charObjectsMax = 0;
            this.ObjectsGet();
            this.ObjectsGetDimensions();
            this.ObjectsGetCharMins();
            this.ObjectsGetTypes();

            // Lines are built in two passes, and then each line's shapes are sorted left to right.
            // LineFragsGet depends on that order for its gap measurements.
            lineObjs = null;
            lineObjsLast = 0;
            lineObjsMax = 0;
            this.LinesGetPass_01();
            this.LinesGetPass_02();
            this.LinesSortChars();
            
            lineFragObjs = null;
            lineFragObjsLast = 0;
            lineFragObjsMax = 0;
            this.LineFragsGet();

            wordObjs = null;
            wordObjsLast = 0;
            wordObjsMax = 0;
            this.WordsGet();

            // Every stage has finished with the pixels, so the lock is released. pBase is unusable
            // after this.
            UnlockBitmap();

        }

        /// <summary>
        /// Flood-fills one 8-connected shape starting from pixel object lIndex and stores it as a
        /// new charObjs entry. It uses pixelInCharValues as an explicit queue instead of recursion:
        /// neighbours are appended as they are found and processed in order until the read position
        /// passes the last queued entry.
        /// </summary>
        public void ObjectGet(int lIndex)
        {
            int pIndex = 0;
            int pX = 0;
            int pY = 0;

            // new char obj - increment index and add obj to charObjs
            charObjectsLast++;
            // Example: when charObjectsLast reaches 5000 with charObjectsMax at 5000, capacity
            // grows to 10000 and the array to 10001 slots, since slot 0 is unused.
            if (charObjectsLast >= charObjectsMax)
            {
                charObjectsMax += CHAROBJECTS_INC;
                Array.Resize<CHAROBJECT>(ref charObjs, charObjectsMax + 1);
            }

            // Each shape gets the next running number as pColor, so colours are distinct and never
            // 0. Later stages skip entries whose pColor is 0.
            pixColorIndex++;
            charObjs[charObjectsLast].pColor = pixColorIndex;
            charObjs[charObjectsLast].Index = charObjectsLast;
            // The queue is reused for every shape, so its counters restart while its storage is
            // kept.
            pixelInCharIndex = 0;
            pixelInCharCount = 0;

            // add pixObj to pixelInCharValues
            pixelInCharCount++;
            pixelInCharIndex = 1;
            if (pixelInCharCount >= pixelInCharSize)
            {
                pixelInCharSize += pixelInCharInc;
                Array.Resize <int>(ref pixelInCharValues, pixelInCharSize + 1);
            }
            // The start pixel is queued without being marked in pixObjInlist, so a neighbour may
            // queue it a second time. The Propagated check below then skips the repeat.
            pixelInCharValues[pixelInCharCount] = lIndex;
            charObjs[charObjectsLast].pixObjectsList = new pixObjectList();

            // pixelInCharCount is the total number of pixel objects in the character/shape
            // pixelInCharIndex points to the current pixel object in the pixelInCharValues list (totalObjs)
            while (pixelInCharIndex <= pixelInCharCount)
            {
                pIndex = pixelInCharValues[pixelInCharIndex];

                // Propagated stays set across calls. It keeps a pixel object from being handled
                // twice, whether it was queued twice or already belongs to an earlier shape.
                if (pixObj[pIndex].Propagated == 0)
                {
                    pixObj[pIndex].Propagated = 1;
                    pX = pixObj[pIndex].pCoords.X;
                    pY = pixObj[pIndex].pCoords.Y;

                    // AddLast appends, so pixels are kept in visit order. Only the bounding box is
                    // derived from this list, so the order does not matter there.
                    charObjs[charObjectsLast].pixObjectsList.AddLast(pixObj[pIndex]);

                    // look at neighboring pixels for new objects
                    if (pY > 1)
                    {
                        // upper left
                        if (pX > 1)
                        {
                            // pixArray and the other pixel grids are indexed as [x, y], that is
                            // column first, and RGB_WHITE is treated as background.
                            if (pixArray[pX - 1, pY - 1] != RGB_WHITE)
                            {
                                // A neighbour is queued only if it is not background and not yet
                                // marked. Marking it at queue time, rather than when it is
                                // processed, keeps its other neighbours from queueing it again.
                                if (pixObjInlist[pX - 1, pY - 1] != 1)
                                {
                                    pixelInCharCount++;
                                    // The queue grows by pixelInCharInc whenever the new count
                                    // passes the capacity. The array keeps one extra slot because
                                    // index 0 is unused.
                                    if (pixelInCharCount > pixelInCharSize)
                                    {
                                        pixelInCharSize += pixelInCharInc;
                                        Array.Resize<int>(ref pixelInCharValues, pixelInCharSize + 1);
                                    }
                                    pixelInCharValues[pixelInCharCount] = pixObjIndex[pX - 1, pY - 1];
                                    pixObjInlist[pX - 1, pY - 1] = 1;
                                }
                            }
                        }
                        // upper
                        if (pixArray[pX, pY - 1] != RGB_WHITE)
                        {
                            if (pixObjInlist[pX, pY - 1] != 1)
                            {
                                pixelInCharCount++;
                                if (pixelInCharCount > pixelInCharSize)
                                {
                                    pixelInCharSize += pixelInCharInc;
                                    Array.Resize<int>(ref pixelInCharValues, pixelInCharSize + 1);
                                }
                                pixelInCharValues[pixelInCharCount] = pixObjIndex[pX, pY - 1];
                                pixObjInlist[pX, pY - 1] = 1;
                            }
                        }
                        // upper right
                        if (pX < pixArrayCols)
                        {
                            // Neighbours at x + 1 are examined only while pX is below
                            // pixArrayCols, and those at x - 1 only when pX is at least 2. Rows
                            // follow the same rule with pY and pixArrayRows.
                            if (pixArray[pX + 1, pY - 1] != RGB_WHITE)
                            {
                                if (pixObjInlist[pX + 1, pY - 1] != 1)
                                {
                                    pixelInCharCount++;
                                    if (pixelInCharCount > pixelInCharSize)
                                    {
                                        pixelInCharSize += pixelInCharInc;
                                        Array.Resize<int>(ref pixelInCharValues, pixelInCharSize + 1);
                                    }
                                    pixelInCharValues[pixelInCharCount] = pixObjIndex[pX + 1, pY - 1];
                                    pixObjInlist[pX + 1, pY - 1] = 1;
                                }
                            }
                        }
                    }
                    // left
                    if (pX > 1)
                    {
                        if (pixArray[pX - 1, pY] != RGB_WHITE)
                        {
                            if (pixObjInlist[pX - 1, pY] != 1)
                            {
                                pixelInCharCount++;
                                if (pixelInCharCount > pixelInCharSize)
                                {
                                    pixelInCharSize += pixelInCharInc;
                                    Array.Resize<int>(ref pixelInCharValues, pixelInCharSize + 1);
                                }
                                pixelInCharValues[pixelInCharCount] = pixObjIndex[pX - 1, pY];
                                pixObjInlist[pX - 1, pY] = 1;
                            }
                        }
                    }
                    // right
                    if (pX < pixArrayCols)
                    {
                        if (pixArray[pX + 1, pY] != RGB_WHITE)
                        {
                            if (pixObjInlist[pX + 1, pY] != 1)
                            {
                                pixelInCharCount++;
                                if (pixelInCharCount > pixelInCharSize)
                                {
                                    pixelInCharSize += pixelInCharInc;
                                    Array.Resize<int>(ref pixelInCharValues, pixelInCharSize + 1);
                                }
                                pixelInCharValues[pixelInCharCount] = pixObjIndex[pX + 1, pY];
                                pixObjInlist[pX + 1, pY] = 1;
                            }
                        }
                    }
                    // lower left
                    if (pY < pixArrayRows)
                    {
                        if (pX > 1)
                        {
                            if (pixArray[pX - 1, pY + 1] != RGB_WHITE)
                            {
                                if (pixObjInlist[pX - 1, pY + 1] != 1)
                                {
                                    pixelInCharCount++;
                                    if (pixelInCharCount > pixelInCharSize)
                                    {
                                        pixelInCharSize += pixelInCharInc;
                                        Array.Resize<int>(ref pixelInCharValues, pixelInCharSize + 1);
                                    }
                                    pixelInCharValues[pixelInCharCount] = pixObjIndex[pX - 1, pY + 1];
                                    pixObjInlist[pX - 1, pY + 1] = 1;
                                }
                            }
                        }
                        // lower
                        if (pixArray[pX, pY + 1] != RGB_WHITE)
                        {
                            if (pixObjInlist[pX, pY + 1] != 1)
                            {
                                pixelInCharCount++;
                                if (pixelInCharCount > pixelInCharSize)
                                {
                                    pixelInCharSize += pixelInCharInc;
                                    Array.Resize<int>(ref pixelInCharValues, pixelInCharSize + 1);
                                }
                                pixelInCharValues[pixelInCharCount] = pixObjIndex[pX, pY + 1];
                                pixObjInlist[pX, pY + 1] = 1;
                            }
                        }
                        // lower right
                        if (pX < pixArrayCols)
                        {
                            if (pixArray[pX + 1, pY + 1] != RGB_WHITE)
                            {
                                if (pixObjInlist[pX + 1, pY + 1] != 1)
                                {
                                    pixelInCharCount++;
                                    if (pixelInCharCount > pixelInCharSize)
                                    {
                                        pixelInCharSize += pixelInCharInc;
                                        Array.Resize<int>(ref pixelInCharValues, pixelInCharSize + 1);
                                    }
                                    pixelInCharValues[pixelInCharCount] = pixObjIndex[pX + 1, pY + 1];
                                    pixObjInlist[pX + 1, pY + 1] = 1;
                                }
                            }
                        }
                    }  // pY < pixArrayRows
                }
                // The read position advances after every entry, processed or skipped, so the loop
                // ends once no new neighbours are queued.
                pixelInCharIndex++;
            }
        } // ObjectGet

        /*  this function obtains the dimension and color information for all character objects
         *  loops through all character objects created thru the ObjectGet() method and
         *  gets the bounding box for each object: left, right, top and bottom
         */
        public void ObjectsGetDimensions()
        {
            int cIndex;
            int charColor;
            int charWidth;
            int charHeight;
            int pLeft;
            int pRight;
            int pTop;
            int pBottom;
            PIXOBJECT pixObject;
            pixObjectListNode pixObjHolder;
            gAvgWidth = 0;
            gAvgHeight = 0;
            for (cIndex = 1; cIndex <= charObjectsLast; cIndex++)
            {
                charColor = charObjs[cIndex].pColor;
                if (charColor != 0)
                {
                    CHAROBJECT charObj = charObjs[cIndex];
                    pixObjHolder = charObjs[cIndex].pixObjectsList.First();
                    // Start values lie beyond any coordinate, so the first pixel sets all four
                    // edges.
                    charObj.Rect.nLeft = 100000000;
                    charObj.Rect.nRight = 0;
                    charObj.Rect.nTop = 100000000;
                    charObj.Rect.nBottom = 0;
                    while (pixObjHolder != null)
                    {
                        pixObject = pixObjHolder.Data;
                        pLeft = pixObject.pCoords.X;
                        pRight = pixObject.pCoords.X;
                        pTop = pixObject.pCoords.Y;
                        pBottom = pixObject.pCoords.Y;
                        if (pLeft < charObj.Rect.nLeft)
                        {
                            charObj.Rect.nLeft = pLeft;
                        }
                        if (pRight > charObj.Rect.nRight)
                        {
                            charObj.Rect.nRight = pRight;
                        }
                        if (pTop < charObj.Rect.nTop)
                        {
                            charObj.Rect.nTop = pTop;
                        }
                        if (pBottom > charObj.Rect.nBottom)
                        {
                            charObj.Rect.nBottom = pBottom;
                        }
                        pixObjHolder = pixObjHolder.Next;
                    }
                    // Edges are inclusive pixel positions, hence the + 1. Pixels in columns 5
                    // through 9 give a width of 5, and a single pixel is 1 by 1.
                    charWidth = (charObj.Rect.nRight - charObj.Rect.nLeft + 1);
                    charHeight = (charObj.Rect.nBottom - charObj.Rect.nTop + 1);
                    charObj.Width = charWidth;
                    charObj.Height = charHeight;
                    // charObj is a copy of the array element, so the edges only take effect once
                    // it is stored back.
                    charObjs[cIndex] = charObj;
                }
            }
        }

        /*  this function obtains the min width/height information for all character objects
         *  the minimums are based on the average character size whereby the loop asserts that
         *  the minimum character size is some percentage of the initial average character size
         *  and that it should be "somewhere" between that percentage & the initial average
         */
        public void ObjectsGetCharMins()
        {
            int cIndex;
            int charColor;
            int charWidth;
            int charHeight;
            int avgCount = 0;
            bool repeatAvg = true;
            int lastMinWidth = 0;
            int lastMinHeight = 0;
            // With a limit of 1 the loop runs at most twice. It stops after the first pass only if
            // both minimums stayed the same, which happens when both averages are below 2 pixels
            // or no shape qualifies.
            int repeatLimit = 1;
            int repeatCount = 0;
            CharMinWidth = 0;
            CharMinHeight = 0;

            while (repeatAvg == true)
            {
                lastMinWidth = CharMinWidth;
                lastMinHeight = CharMinHeight;

                avgCount = 0;
                gAvgWidth = 0;
                gAvgHeight = 0;

                for (cIndex = 1; cIndex <= charObjectsLast; cIndex++)
                {
                    charColor = charObjs[cIndex].pColor;
                    if (charColor != 0)
                    {
                        CHAROBJECT charObj = charObjs[cIndex];
                        charHeight = charObj.Height;
                        charWidth = charObj.Width;
                        // The test is strictly greater. The first pass counts every shape, since
                        // all sizes are at least 1, and the second drops shapes not larger than
                        // half the first average. Example: widths 2, 10 and 12 average 8, giving a
                        // minimum of 4. The second pass averages 10 and 12 to 11, so CharMinWidth
                        // ends at 5.
                        if (charHeight > CharMinHeight && charWidth > CharMinWidth)
                        {
                            gAvgWidth += charWidth;
                            gAvgHeight += charHeight;
                            avgCount++;
                        }
                        charObjs[cIndex] = charObj;
                    }
                }
                if (avgCount > 0)
                {
                    // Integer division truncates: a total of 17 over 2 shapes gives an average of
                    // 8 and a minimum of 4.
                    gAvgWidth = gAvgWidth / avgCount;
                    gAvgHeight = gAvgHeight / avgCount;
                    CharMinWidth = gAvgWidth / 2;
                    CharMinHeight = gAvgHeight / 2;
                }
                repeatCount++;
                if ((lastMinWidth == CharMinWidth && lastMinHeight == CharMinHeight) || repeatCount > repeatLimit)
                {
                    repeatAvg = false;
                }
            }
        } // ObjectsGetCharMins

        /// <summary>
        /// Classifies each shape in two passes. The first pass sorts out noise, lines and small
        /// text, with the first matching test winning, and averages the sizes of the shapes left
        /// over. The second pass splits those remaining text shapes into graphics and size classes
        /// relative to that average.
        /// </summary>
        public void ObjectsGetTypes()
        {
            // The averages from ObjectsGetCharMins are discarded here and rebuilt from plain text
            // shapes only.
            gAvgWidth = 0;
            gAvgHeight = 0;
            cTypeNoise_Count = 0;
            cTypeGraph_Count = 0;
            cTypeVLine_Count = 0;
            cTypeHLine_Count = 0;
            cTypeSmallText_Count = 0;
            cTypeText_Count = 0;
            cTypeText_2X_Count = 0;
            cTypeText_3X_Count = 0;
            cTypeText_4X_Count = 0;
            cTypeText_5X_Count = 0;

            CHAROBJECT charObj;
            int cIndex = 0;
            int charWidth = 0;
            int charHeight = 0;
            // Gathers the character element type: noise, line(HLine || VLine), regular text, graphic
            for (cIndex = 1; cIndex <= charObjectsLast; cIndex++)
            {
                charObj = charObjs[cIndex];
                charWidth = charObj.Width;
                charHeight = charObj.Height;
                // Both dimensions must be within the limit. At 300 DPI a 2 by 40 stroke is
                // therefore not noise, and it becomes a vertical line because 40 >= 2 * 10.
                if (charHeight <= kMinHeight && charWidth <= kMinWidth)
                {
                    charObj.ObjType = cTypeNoise;
                    cTypeNoise_Count++;
                }
                else if (charWidth >= charHeight * lineObjMult)       // width is at least 10 times the height
                {
                    charObj.ObjType = cTypeHLine;
                    cTypeHLine_Count++;
                }
                else if (charHeight >= charWidth * lineObjMult)
                {
                    charObj.ObjType = cTypeVLine;
                    cTypeVLine_Count++;
                }
                else if (charHeight <= CharMinHeight && charWidth <= CharMinWidth)
                {
                    // Shapes that passed the noise and line tests but fit within half the average
                    // shape size in both dimensions become small text.
                    charObj.ObjType = cTypeSmallText;
                    cTypeSmallText_Count++;
                }
                else 
                {
                    charObj.ObjType = cTypeText;
                    cTypeText_Count++;
                    gAvgWidth += charObj.Width;
                    gAvgHeight += charObj.Height;
                }
                charObjs[cIndex] = charObj;
            }
            // If no shape counted as text the averages stay 0. In that case no entry has
            // cTypeText, and the second loop changes nothing.
            if (cTypeText_Count > 0)
            {
                gAvgWidth /= cTypeText_Count;
                gAvgHeight /= cTypeText_Count;
            }
            // The text count is rebuilt below, since some text shapes move to other types.
            cTypeText_Count = 0;
            for (cIndex = 1; cIndex <= charObjectsLast; cIndex++)
            {
                charObj = charObjs[cIndex];
                charWidth = charObj.Width;
                charHeight = charObj.Height;
                if (charObj.ObjType == cTypeText)
                {
                    // Thresholds are multiples of the text average, tested from largest down, and
                    // each test is strictly greater. Example with gAvgHeight 20: height 250 is a
                    // graphic (over 200), 105 is 5X, 85 is 4X, 65 is 3X, 45 is 2X, and 40 stays
                    // text.
                    if (charHeight > (gAvgHeight * lineObjMult) || charWidth > (gAvgWidth * lineObjMult))
                    {
                        charObj.ObjType = cTypeGraph;
                        cTypeGraph_Count++;
                    }
                    else if (charHeight > (gAvgHeight * 5))
                    {
                        charObj.ObjType = cTypeText_5X;
                        cTypeText_5X_Count++;
                    }
                    else if (charHeight > (gAvgHeight * 4))
                    {
                        charObj.ObjType = cTypeText_4X;
                        cTypeText_4X_Count++;
                    }
                    else if (charHeight > (gAvgHeight * 3))
                    {
                        charObj.ObjType = cTypeText_3X;
                        cTypeText_3X_Count++;
                    }
                    else if (charHeight > (gAvgHeight * 2))
                    {
                        charObj.ObjType = cTypeText_2X;
                        cTypeText_2X_Count++;
                    }
                    else
                    {
                        charObj.ObjType = cTypeText;
                        cTypeText_Count++;
                    }
                    charObjs[cIndex] = charObj;
                }
            }
        } // ObjectsGetTypes

        /// <summary>
        /// Inclusive test that target lies within range of reference on either side. For example, 5
        /// against 10 with range 5 is in range.
        /// </summary>
        private bool inRange(float target, float reference, float range)
        {
            bool lInrange = false;
            if (target <= (reference + range) && target >= (reference - range))
                lInrange = true;
            return lInrange;
        } // inRange

        /// <summary>
        /// Like inRange, with the range given as a percentage of reference. Example: reference 20
        /// and 30 percent give 6, so targets from 14 to 26 pass and 27 does not.
        /// </summary>
        private bool inRangePct(float target, float reference, float percentRange)
        {
            float amount;
            bool lInrange = false;
            amount = (percentRange / 100f) * reference;
            if (target <= (reference + amount) && target >= (reference - amount))
                lInrange = true;
            return lInrange;
        } // inRangePct

        /// <summary>
        /// Builds lines greedily. Each text shape not yet on a line starts a new line. Every other
        /// unassigned text shape whose rows meet the starting shape's rows then joins it, either if
        /// one strictly contains the other vertically or if the overlap reaches CharVariancePct of
        /// the shorter height. Candidates are compared with the starting shape's top and bottom,
        /// not with the growing line box.
        /// </summary>
        public void LinesGetPass_01()
        {
            int cIndex2;
            int cIndex3;
            int cT;
            int cB;
            int cH;
            int cTop3;
            int cBottom3;
            int cMinHeight;
            int lCharMerge;
            float cOverlap;
            float cOverlapPerc;

            lineObjsLast = 0;
            // Each line starts from its own shape, so there can be no more lines than shapes.
            // Sizing the array to charObjectsLast means it never has to grow inside the loop.
            lineObjsMax = charObjectsLast;
            Array.Resize<LINEOBJECT>(ref lineObjs, lineObjsMax + 1);
            for (cIndex2 = 1; cIndex2 <= charObjectsLast; cIndex2++)
            {
                CHAROBJECT charObj2 = charObjs[cIndex2];
                if (charObj2.hasLine != 1)
                {
                    if (charObj2.ObjType <= cTypeText)
                    {
                        charObj2.hasLine = 1;
                        lineObjsLast++;
                        // lineObj is a copy of the array element and is kept only when it is
                        // written back after the inner loop.
                        LINEOBJECT lineObj = lineObjs[lineObjsLast];
                        lineObj.Index = lineObjsLast;
                        lineObj.charObjectsList = new charObjectList();
                        lineObj.charObjectsList.AddLast(charObj2);
                        lineObj.Rect.nLeft = charObj2.Rect.nLeft;
                        lineObj.Rect.nTop = charObj2.Rect.nTop;
                        lineObj.Rect.nRight = charObj2.Rect.nRight;
                        lineObj.Rect.nBottom = charObj2.Rect.nBottom;
                        cT = charObj2.Rect.nTop;
                        cB = charObj2.Rect.nBottom;
                        cH = charObj2.Height;
                        for (cIndex3 = 1; cIndex3 <= charObjectsLast; cIndex3++)
                        {
                            if (cIndex3 != cIndex2)
                            {
                                CHAROBJECT charObj3 = charObjs[cIndex3];
                                if (charObj3.hasLine != 1)
                                {
                                    if (charObj3.ObjType <= cTypeText)
                                    {
                                        cTop3 = charObj3.Rect.nTop;
                                        cBottom3 = charObj3.Rect.nBottom;
                                        // only characters sharing rows with the line's first character
                                        if (!(cBottom3 < cT || cTop3 > cB))
                                        {
                                            lCharMerge = 0;
                                            // Strict containment in either direction merges
                                            // regardless of how large the overlap is.
                                            if ((cT < cTop3 && cB > cBottom3) || (cTop3 < cT && cBottom3 > cB))
                                            {
                                                lCharMerge = 1;
                                            }
                                            else
                                            {
                                                if (cH > charObj3.Height)
                                                    cMinHeight = charObj3.Height;
                                                else
                                                    cMinHeight = cH;
                                                // Overlap is the starting shape's bottom minus the
                                                // candidate's top, or the reverse, with no + 1.
                                                // Example: start rows 100 to 119 (height 20) and
                                                // candidate rows 105 to 124 give 119 - 105 = 14, and
                                                // 14 / 20 * 100 = 70 reaches 60 and merges. A
                                                // candidate starting at 108 gives 11, which is 55
                                                // percent, and does not merge.
                                                if (cT < cTop3)
                                                {
                                                    cOverlap = cB - cTop3;
                                                }
                                                else
                                                {
                                                    cOverlap = cBottom3 - cT;
                                                }
                                                cOverlapPerc = cOverlap / cMinHeight * 100f;
                                                if (cOverlapPerc >= CharVariancePct)
                                                {
                                                    lCharMerge = 1;
                                                }
                                            }
                                            if (lCharMerge == 1)
                                            {
                                                lineObj.charObjectsList.AddLast(charObj3);
                                                charObj3.hasLine = 1;
                                                if (charObj3.Rect.nLeft < lineObj.Rect.nLeft)
                                                    lineObj.Rect.nLeft = charObj3.Rect.nLeft;
                                                if (charObj3.Rect.nTop < lineObj.Rect.nTop)
                                                    lineObj.Rect.nTop = charObj3.Rect.nTop;
                                                if (charObj3.Rect.nRight > lineObj.Rect.nRight)
                                                    lineObj.Rect.nRight = charObj3.Rect.nRight;
                                                if (charObj3.Rect.nBottom > lineObj.Rect.nBottom)
                                                    lineObj.Rect.nBottom = charObj3.Rect.nBottom;
                                            }
                                        }
                                        // Written back whether merged or not, so a candidate's
                                        // hasLine survives into later iterations.
                                        charObjs[cIndex3] = charObj3;
                                    }
                                }
                            }
                        }
                        // Line Width and Height are plain differences without + 1, unlike shape
                        // Width and Height.
                        lineObj.Width = lineObj.Rect.nRight - lineObj.Rect.nLeft;
                        lineObj.Height = lineObj.Rect.nBottom - lineObj.Rect.nTop;
                        charObjs[cIndex2] = charObj2;
                        lineObjs[lineObjsLast] = lineObj;
                    }
                }
            }
        } // LinesGetPass_01

        public void LinesGetPass_02()
        {
            int lIndex1;
            int lIndex2;
            LINEOBJECT lineObj1, lineObj2;
            int line1top;
            int line1bottom;
            int lheight;
            int line2top;
            int line2bottom;
            int line2height;
            int lLineMerge;
            int cVariancePct;
            float cHeightRatio;
            float cOverlap;
            float cPercHeight;
            // combine lines on same row
            
            for (lIndex1 = 1; lIndex1 <= lineObjsLast; lIndex1++)
            {
                lineObj1 = lineObjs[lIndex1];
                if (lineObj1.Index != 0)
                {
                    line1top = lineObj1.Rect.nTop;
                    line1bottom = lineObj1.Rect.nBottom;
                    lheight = lineObj1.Height;
                    for (lIndex2 = (lIndex1 + 1); lIndex2 <= lineObjsLast; lIndex2++)
                    {
                        lineObj2 = lineObjs[lIndex2];
                        if (lineObj2.Index != 0)
                        {
                            line2top = lineObj2.Rect.nTop;
                            line2bottom = lineObj2.Rect.nBottom;
                            line2height = lineObj2.Height;
                            // Lines whose row ranges do not meet are never merged.
                            if (line2bottom < line1top || line2top > line1bottom)
                            {
                                continue;
                            }
                            lLineMerge = 0;
                            // && binds tighter than ||, so this reads as either line strictly
                            // containing the other vertically.
                            if ((line1top < line2top) && (line1bottom > line2bottom) || (line2top < line1top) && (line2bottom > line1bottom))
                            {
                                lLineMerge = 1;
                            }
                            else
                            {
                                // After this branch, cHeightRatio is the taller height over the
                                // shorter, and line2height holds the shorter height, which the
                                // overlap percentage below divides by.
                                if (lheight < line2height)
                                {
                                    cHeightRatio = (float)line2height / (float)lheight;
                                    line2height = lheight;
                                }
                                else
                                {
                                    cHeightRatio = (float)lheight / (float)line2height;
                                }
                                // When one line is at least twice as tall as the other, the looser
                                // 40 percent rule applies instead of 45.
                                if (cHeightRatio >= PunctuationMarkRatio)
                                {
                                    cVariancePct = PunctuationVariancePct;
                                }
                                else
                                {
                                    cVariancePct = LineVariancePct;
                                }
                                if (line1top < line2top)
                                {
                                    cOverlap = line1bottom - line2top;
                                }
                                else
                                {
                                    cOverlap = line2bottom - line1top;
                                }
                                cPercHeight = cOverlap / line2height * 100f;
                                if (cPercHeight >= cVariancePct)
                                {
                                    lLineMerge = 1;
                                }
                            }
                            if (lLineMerge == 1)
                            {
                                charObjectListNode coHolder = lineObj2.charObjectsList.First();
                                while (coHolder != null)
                                {
                                    lineObj1.charObjectsList.AddLast(coHolder.Data);
                                    coHolder = coHolder.Next;
                                }
                                if (lineObj2.Rect.nLeft < lineObj1.Rect.nLeft)
                                    lineObj1.Rect.nLeft = lineObj2.Rect.nLeft;
                                if (lineObj2.Rect.nTop < lineObj1.Rect.nTop)
                                    lineObj1.Rect.nTop = lineObj2.Rect.nTop;
                                if (lineObj2.Rect.nRight > lineObj1.Rect.nRight)
                                    lineObj1.Rect.nRight = lineObj2.Rect.nRight;
                                if (lineObj2.Rect.nBottom > lineObj1.Rect.nBottom)
                                    lineObj1.Rect.nBottom = lineObj2.Rect.nBottom;
                                lineObj1.Height = lineObj1.Rect.nBottom - lineObj1.Rect.nTop;
                                lineObj1.Width = lineObj1.Rect.nRight - lineObj1.Rect.nLeft;
                                // lineObj2 is a copy, so the absorbed slot is marked directly in
                                // the array. Both loops skip entries whose Index is 0.
                                lineObjs[lIndex2].Index = 0;
                                lineObjs[lIndex1] = lineObj1;
                                line1top = lineObj1.Rect.nTop;
                                line1bottom = lineObj1.Rect.nBottom;
                                lheight = lineObj1.Height;
                            }
                        }
                    }
                }
            }
            // Compaction must follow so that later stages, which walk 1 to lineObjsLast without
            // checking Index, see only live lines.
            this.LinesCompact();
        } // LinesGetPass_02

        /// <summary>
        /// Copies live lines, those with a nonzero Index, in order into a fresh array starting at
        /// slot 1, and sets lineObjsLast to their count. Each copied line keeps its old Index, so
        /// Index no longer matches its slot. The capacity then rises by one and the array is
        /// resized to match.
        /// </summary>
        public void LinesCompact()
        {
            int lIndex;
            int lIndex2 = 0;
            LINEOBJECT[] lineObjsBuffer = new LINEOBJECT[lineObjsMax + 1];
            for (lIndex = 1; lIndex <= lineObjsLast; lIndex++)
            {
                if (lineObjs[lIndex].Index != 0)
                {
                    lIndex2++;
                    lineObjsBuffer[lIndex2] = lineObjs[lIndex];
                }
            }
            lineObjs = lineObjsBuffer;
            lineObjsLast = lIndex2;
            lineObjsMax++;
            Array.Resize<LINEOBJECT>(ref lineObjs, lineObjsMax + 1);
        }

        /// <summary>
        /// Offers each shape typed above cTypeText that has no line to every line it overlaps
        /// vertically. A shape that partly overlaps a line qualifies when the overlap reaches
        /// CharVariancePct of its own height. A shape lying within the line's rows qualifies
        /// outright, and one covering the line's whole span is skipped. A qualifying shape joins
        /// only if its height is within 30 percent of the line's average shape height.
        /// </summary>
        public void LinesGetPass_03()
        {
            int cIndex;
            int lIndex;
            LINEOBJECT lineObj;
            int cTop;
            int cBottom;
            int cHeight;
            int lTop;
            int lBottom;
            int lHeight;
            int cMergeEle;
            float cPerc2;

            for (cIndex = 1; cIndex <= charObjectsLast; cIndex++)
            {
                CHAROBJECT charObj = charObjs[cIndex];
                if (charObj.ObjType > cTypeText)
                {
                    if (charObj.hasLine != 1)
                    {
                        cTop = charObj.Rect.nTop;
                        cBottom = charObj.Rect.nBottom;
                        cHeight = charObj.Height;
                        for (lIndex = 1; lIndex <= lineObjsLast; lIndex++)
                        {
                            cMergeEle = 0;
                            lineObj = lineObjs[lIndex];
                            lTop = lineObj.Rect.nTop;
                            lBottom = lineObj.Rect.nBottom;
                            // Here the shape starts at or above the line top and ends at or above
                            // its bottom, so the overlap is the shape's bottom minus the line top.
                            // Example: shape rows 91 to 115 (height 25) against a line at rows 100
                            // to 120 give 15 / 25 * 100 = 60, which qualifies.
                            if (cTop <= lTop && cBottom <= lBottom)
                            {
                                lHeight = cBottom - lTop;
                                cPerc2 = (float)lHeight / (float)cHeight * 100f;
                                if (cPerc2 >= CharVariancePct)
                                {
                                    cMergeEle = 1;
                                }
                            }
                            else if (cTop >= lTop && cBottom >= lBottom)
                            {
                                lHeight = lBottom - cTop;
                                cPerc2 = (float)lHeight / (float)cHeight * 100f;
                                if (cPerc2 >= CharVariancePct)
                                {
                                    cMergeEle = 1;
                                }
                            }
                            else 
                            {
                                // Reached only when the shape sticks out on both sides of the
                                // line's rows or lies strictly inside them.
                                if (cTop <= lTop && cBottom >= lBottom)
                                {
                                    continue;
                                }
                                else if (cTop >= lTop && cBottom <= lBottom)
                                {
                                    cMergeEle = 1;
                                }
                            }
                            if (cMergeEle == 1)
                            {
                                // Averages are computed on the local copy of the line and are
                                // stored with it only if the shape is added.
                                this.LineGetAverages(ref lineObj);
                                // Example: an average height of 20 accepts shape heights from 14
                                // to 26.
                                if (inRangePct(cHeight, lineObj.AvgCharHeight, 30.0f) == true)
                                {
                                    lineObj.charObjectsList.AddLast(charObj);
                                    if (charObj.Rect.nLeft < lineObj.Rect.nLeft)
                                        lineObj.Rect.nLeft = charObj.Rect.nLeft;
                                    if (charObj.Rect.nTop < lineObj.Rect.nTop)
                                        lineObj.Rect.nTop = charObj.Rect.nTop;
                                    if (charObj.Rect.nRight > lineObj.Rect.nRight)
                                        lineObj.Rect.nRight = charObj.Rect.nRight;
                                    if (charObj.Rect.nBottom > lineObj.Rect.nBottom)
                                        lineObj.Rect.nBottom = charObj.Rect.nBottom;
                                    lineObj.Height = lineObj.Rect.nBottom - lineObj.Rect.nTop;
                                    lineObj.Width = lineObj.Rect.nRight - lineObj.Rect.nLeft;
                                    charObj.hasLine = 1;
                                    lineObjs[lIndex] = lineObj;
                                    charObjs[cIndex] = charObj;
                                }
                            }
                        }
                    }
                }
            }
        } // LinesGetPass_03

        /// <summary>
        /// Sorts the shapes of every live line left to right. The Index check skips absorbed slots.
        /// </summary>
        public void LinesSortChars()
        {
            int lIndex;

            for (lIndex = 1; lIndex <= lineObjsLast; lIndex++)
            {
                if (lineObjs[lIndex].Index != 0)
                {
                    // The element is passed by ref, so the sort works on the line in the array
                    // rather than on a copy.
                    this.LineSortChars(ref lineObjs[lIndex]);
                }
            }
        }

        /// <summary>
        /// Sorts the line's shapes by left edge, ascending. It swaps the Data of nodes rather than
        /// relinking them, which costs O(n²). The lists were built with AddLast in no
        /// left-to-right order, and the gap tests in LineFragsGet read neighbours in this sorted
        /// order.
        /// </summary>
        private void LineSortChars(ref LINEOBJECT lineObj)
        {
            CHAROBJECT charObjTemp;
            charObjectListNode holder1 = lineObj.charObjectsList.First();
            while (holder1 != null)
            {
                charObjectListNode holder2 = holder1.Next;
                while (holder2 != null)
                {
                    // Each inner pass leaves in holder1 the smallest left edge among holder1 and
                    // the nodes after it.
                    if (holder2.Data.Rect.nLeft < holder1.Data.Rect.nLeft)
                    {
                        charObjTemp = holder1.Data;
                        holder1.Data = holder2.Data;
                        holder2.Data = charObjTemp;
                    }
                    holder2 = holder2.Next;
                }
                holder1 = holder1.Next;
            }
        } // LineSortChars

        /// <summary>
        /// Fills the line's average shape height and width, truncated to int, and their standard
        /// deviations, taken from the shapes' Height and Width fields.
        /// </summary>
        private void LineGetAverages(ref LINEOBJECT lineObj)
        {
            int charCount = 0;
            List<double> charH = new List<double>();
            List<double> charW = new List<double>();
            CHAROBJECT charObj;
            charObjectListNode holder = lineObj.charObjectsList.First();
            while (holder != null)
            {
                charCount++;
                charObj = holder.Data;
                charH.Add(charObj.Height);
                charW.Add(charObj.Width);
                holder = holder.Next;
            }
            // getAverage divides by the count, so an empty line gets zeros instead.
            if (charCount > 0)
            {
                // The cast truncates: heights 20 and 21 average 20.5 and store 20.
                lineObj.AvgCharHeight = (int)getAverage(charH);
                lineObj.AvgCharWidth = (int)getAverage(charW);
                lineObj.AvgCharHeight_StdDev = (float)getStandardDeviation(charH);
                lineObj.AvgCharWidth_StdDev = (float)getStandardDeviation(charW);
            }
            else
            {
                lineObj.AvgCharHeight = 0;
                lineObj.AvgCharWidth = 0;
                lineObj.AvgCharHeight_StdDev = 0f;
                lineObj.AvgCharWidth_StdDev = 0f;
            }
        } //LineGetAverages

        /// <summary>
        /// Splits each line into fragments at gaps of at least FragSpaceMult average shape widths,
        /// walking the line's shapes in their sorted order. Every fragment starts with the whole
        /// line's box, colour and height, and only Width is recomputed from its first and last
        /// shapes. Lines are read from 1 to lineObjsLast without an Index check, which relies on
        /// LinesCompact having run.
        /// </summary>
        public void LineFragsGet()
        {
            int lIndex;
            int cIndex;
            int spaceLimit;
            LINEOBJECT lineObj;
            lineFragObjsLast = 0;
            // A split happens only after a shape has been added, and every line has at least one
            // shape. Each fragment therefore holds at least one shape, and fragments cannot
            // outnumber shapes.
            lineFragObjsMax = charObjectsLast;
            Array.Resize<LINEFRAGOBJECT>(ref lineFragObjs, lineFragObjsMax + 1);

            for (lIndex = 1; lIndex <= lineObjsLast; lIndex++)
            {
                lineFragObjsLast++;
                LINEFRAGOBJECT lineFragObj = lineFragObjs[lineFragObjsLast];
                lineObj = lineObjs[lIndex];
                LineGetAverages(ref lineObj);
                // Example: an average width of 12 gives a limit of 60, so a gap of 60 pixels or
                // more starts a new fragment.
                spaceLimit = lineObj.AvgCharWidth * FragSpaceMult;
                lineFragObj.Index = lineFragObjsLast;
                lineFragObj.pColor = lineObj.pColor;
                lineFragObj.Rect = lineObj.Rect;
                lineFragObj.Height = lineObj.Height;
                lineFragObj.Width = lineObj.Width;
                lineFragObj.charObjectsList = new charObjectList();
                
                charObjectListNode holder = lineObj.charObjectsList.First();
                while (holder != null)
                {
                    lineFragObj.charObjectsList.AddLast(holder.Data);
                    if (holder.Next != null)
                    {
                        // The gap is the next left edge minus the current right edge. Adjacent
                        // columns give 1, and overlapping boxes give 0 or less.
                        cIndex = holder.Next.Data.Rect.nLeft - holder.Data.Rect.nRight;
                        if (cIndex >= spaceLimit)
                        {
                            // Width uses the first and last shapes, which are the leftmost and
                            // rightmost because the line was sorted.
                            lineFragObj.Width = lineFragObj.charObjectsList.Last().Data.Rect.nRight - lineFragObj.charObjectsList.First().Data.Rect.nLeft;
                            this.LineFragGetAverages(ref lineFragObj);
                            lineFragObjs[lineFragObjsLast] = lineFragObj;
                            lineFragObjsLast++;
                            lineFragObj = lineFragObjs[lineFragObjsLast];
                            lineFragObj.Index = lineFragObjsLast;
                            lineFragObj.pColor = lineObj.pColor;
                            lineFragObj.Rect = lineObj.Rect;
                            lineFragObj.Height = lineObj.Height;
                            lineFragObj.Width = lineObj.Width;
                            lineFragObj.charObjectsList = new charObjectList();
                        }
                    }
                    holder = holder.Next;
                }
                lineFragObj.Width = lineFragObj.charObjectsList.Last().Data.Rect.nRight - lineFragObj.charObjectsList.First().Data.Rect.nLeft;
                this.LineFragGetAverages(ref lineFragObj);
                lineFragObjs[lineFragObjsLast] = lineFragObj;
            }
            // The array is trimmed to the fragments actually made.
            lineFragObjsMax = lineFragObjsLast;
            Array.Resize<LINEFRAGOBJECT>(ref lineFragObjs, lineFragObjsMax + 1);
            // AddLast kept the line's sorted order inside each fragment. The fragments are sorted
            // again here, and the sort also fills in the spacing statistics that WordsGet needs.
            this.LineFragsSortChars();

        } // LineFragsGet

        /// <summary>
        /// Sorts each fragment's shapes and computes its spacing statistics. Fragments with Index 0
        /// are skipped.
        /// </summary>
        public void LineFragsSortChars()
        {
            int lIndex;

            for (lIndex = 1; lIndex <= lineFragObjsLast; lIndex++)
            {
                if (lineFragObjs[lIndex].Index != 0)
                {
                    this.LineFragSortChars(ref lineFragObjs[lIndex]);
                }
            }
        }

        /// <summary>
        /// Uses the same swap sort as LineSortChars on the fragment's list, then computes the
        /// spacing statistics, which need the sorted order to measure gaps between neighbours.
        /// </summary>
        private void LineFragSortChars(ref LINEFRAGOBJECT lineFragObj)
        {
            CHAROBJECT charObjTemp;
            charObjectListNode holder1 = lineFragObj.charObjectsList.First();
            while (holder1 != null)
            {
                charObjectListNode holder2 = holder1.Next;
                while (holder2 != null)
                {
                    if (holder2.Data.Rect.nLeft < holder1.Data.Rect.nLeft)
                    {
                        charObjTemp = holder1.Data;
                        holder1.Data = holder2.Data;
                        holder2.Data = charObjTemp;
                    }
                    holder2 = holder2.Next;
                }
                holder1 = holder1.Next;
            }
            this.LineFragsGetCharSpacing(ref lineFragObj);
        } // LineFragSortChars

        /// <summary>
        /// Measures the gap between each pair of neighbouring shapes and records shape widths and
        /// heights from the box edges. Positive gaps feed the spacing average and standard
        /// deviation that WordsGet uses. A gap of 0 or less flags both shapes in charObjs as
        /// overlapping.
        /// </summary>
        private void LineFragsGetCharSpacing(ref LINEFRAGOBJECT lineFragObj)
        {
            double charSpace;
            List<double> charSpaces = new List<double>();
            List<double> charWidths = new List<double>();
            List<double> charHeights = new List<double>();

            for (charObjectListNode holder1 = lineFragObj.charObjectsList.First(); holder1 != null; holder1 = holder1.Next)
            {
                if (holder1.Next != null)
                {
                    charObjectListNode holder2 = holder1.Next;
                    charSpace = holder2.Data.Rect.nLeft - holder1.Data.Rect.nRight;
                    if (charSpace > 0)
                        charSpaces.Add(charSpace);
                    else
                    {
                        // The list holds copies, so the flag is written into charObjs by each
                        // shape's Index, where WordsGet reads it.
                        charObjs[holder1.Data.Index].IssueType = cIssueOverlapsNeighbor;
                        charObjs[holder2.Data.Index].IssueType = cIssueOverlapsNeighbor;
                        // issue - character objects overlap - not really an issue
                    }
                }
                // These sizes are edge differences without + 1, so each is one less than the
                // shape's Width or Height field.
                charWidths.Add(holder1.Data.Rect.nRight - holder1.Data.Rect.nLeft);
                charHeights.Add(holder1.Data.Rect.nBottom - holder1.Data.Rect.nTop);
            }
            // Statistics are set only when there is at least one positive gap. Otherwise the
            // fragment keeps its averages and AvgCharSpacePix at the default of 0 from its freshly
            // allocated array slot.
            if (charSpaces.Count > 0)
            {
                lineFragObj.AvgCharWidth = (int)getAverage(charWidths);
                lineFragObj.AvgCharWidth_StdDev = (float)getStandardDeviation(charWidths);
                lineFragObj.AvgCharHeight = (int)getAverage(charHeights);
                lineFragObj.AvgCharHeight_StdDev = (float)getStandardDeviation(charHeights);
                lineFragObj.AvgCharSpacePix_StdDev = (float)getStandardDeviation(charSpaces);
                lineFragObj.AvgCharSpacePix = (float)getAverage(charSpaces);
            }
        } // LineFragsGetCharSpacing

        /// <summary>
        /// Same compaction as LinesCompact, for fragments: live entries move to slots from 1 and
        /// keep their old Index, and capacity grows by one.
        /// </summary>
        public void LineFragsCompact()
        {
            int lfIndex;
            int lfIndex2 = 0;
            LINEFRAGOBJECT[] lineFragObjsBuffer = new LINEFRAGOBJECT[lineFragObjsMax + 1];
            for (lfIndex = 1; lfIndex <= lineFragObjsLast; lfIndex++)
            {
                if (lineFragObjs[lfIndex].Index != 0)
                {
                    lfIndex2++;
                    lineFragObjsBuffer[lfIndex2] = lineFragObjs[lfIndex];
                }
            }
            lineFragObjs = lineFragObjsBuffer;
            lineFragObjsLast = lfIndex2;
            lineFragObjsMax++;
            Array.Resize<LINEFRAGOBJECT>(ref lineFragObjs, lineFragObjsMax + 1);
        } // LineFragsCompact

        private void LineFragGetAverages(ref LINEFRAGOBJECT lineFragObj)
        {
            List<double> charH = new List<double>();
            List<double> charW = new List<double>();
            CHAROBJECT charObj;
            charObjectListNode holder = lineFragObj.charObjectsList.First();
            while (holder != null)
            {
                charObj = holder.Data;
                charH.Add(charObj.Height);
                charW.Add(charObj.Width);
                holder = holder.Next;
            }
        } //LineFragGetAverages
               
        /// <summary>
        /// Population standard deviation, computed as the square root of the mean of squares minus
        /// the squared mean. Example: 2 and 4 have a mean of 3 and a mean of squares of 10, so the
        /// variance is 1 and the result is 1.
        /// </summary>
        private double getStandardDeviation(List<double> doubleList)
        {
            double average = getAverage(doubleList);
            double sumOfSquaresOfDifferences = 0;
            double variance, result;
            foreach (double d in doubleList)
            {
                sumOfSquaresOfDifferences += d * d;
            }
            variance = sumOfSquaresOfDifferences / doubleList.Count;
            result = Math.Sqrt(variance - average * average);
            return result;
        } // getStandardDeviation

        /// <summary>
        /// An empty list gives 0 / 0, which is NaN for doubles. The callers check their counts
        /// first.
        /// </summary>
        private double getAverage(List<double> doubleList)
        {
            double sum = 0;
            foreach (double d in doubleList)
            {
                sum += d;
            }
            return sum / doubleList.Count;
        }

        /// <summary>
        /// Splits each fragment into words at gaps greater than 1.75 times the fragment's average
        /// positive gap, walking its shapes in sorted order. Each word starts with its fragment's
        /// Index, colour, box and height, so several words share one Index, and only Width is
        /// recomputed from the first and last shapes. When the next shape overlaps the current one
        /// and is flagged, the following gap is measured from the larger right edge of the two.
        /// </summary>
        public void WordsGet()
        {
            int lfIndex;
            float cSpace = 0.0f;
            wordObjsLast = 0;
            // As with fragments, each word holds at least one shape, so the shape count bounds the
            // word count.
            wordObjsMax = charObjectsLast;
            Array.Resize<WORDOBJECT>(ref wordObjs, wordObjsMax + 1);
            // Style 1 - uses average character gap
            for (lfIndex = 1; lfIndex <= lineFragObjsLast; lfIndex++)
            {
                wordObjsLast++;
                cSpace = 0f;
                float spaceLimit, lfSpace;
                LINEFRAGOBJECT lineFragObj;
                WORDOBJECT wordObj = wordObjs[wordObjsLast];
                lineFragObj = lineFragObjs[lfIndex];
                lfSpace = lineFragObj.AvgCharSpacePix;
                // Example: an average gap of 8 gives 8 + 8 * 0.75 = 14, so a gap of 15 splits and
                // a gap of 14 does not. Once the limit is set, lfSpace is reused below for each
                // gap.
                spaceLimit = lfSpace + (lfSpace * FragSpaceStdDevPct);
                wordObj.Index = lineFragObj.Index;
                wordObj.pColor = lineFragObj.pColor;
                wordObj.Rect = lineFragObj.Rect;
                wordObj.Height = lineFragObj.Height;
                wordObj.Width = lineFragObj.Width;
                wordObj.charObjectsList = new charObjectList();
                charObjectListNode holder = lineFragObj.charObjectsList.First();
                while (holder != null)
                {
                    wordObj.charObjectsList.AddLast(holder.Data);
                    if (holder.Next != null)
                    {

                        lfSpace = holder.Next.Data.Rect.nLeft - holder.Data.Rect.nRight;
                        // A carried right edge replaces the current shape's own edge. Example: A
                        // ends at 50, B spans 45 to 48, and C starts at 60. A to B gives -5 with B
                        // flagged, so 50 is kept, and B to C then measures 60 - 50 = 10 rather
                        // than 60 - 48 = 12.
                        if (cSpace != 0.0)
                        {
                            lfSpace = holder.Next.Data.Rect.nLeft - cSpace;
                            cSpace = 0.0f;
                        }
                        // Only a negative gap to a shape flagged in charObjs sets the carried
                        // edge. A gap of exactly 0 does not.
                        if (lfSpace < 0 && charObjs[holder.Next.Data.Index].IssueType == cIssueOverlapsNeighbor)
                        {
                            if (holder.Data.Rect.nRight > holder.Next.Data.Rect.nRight)
                            {
                                cSpace = holder.Data.Rect.nRight;
                            }
                            else 
                            {
                                cSpace = holder.Next.Data.Rect.nRight;
                            }
                        }
                        if (lfSpace > spaceLimit)
                        {
                            // wordObj is a copy of the array element, so the finished word is
                            // stored before the next slot is loaded.
                            wordObj.Width = wordObj.charObjectsList.Last().Data.Rect.nRight - wordObj.charObjectsList.First().Data.Rect.nLeft;
                            wordObjs[wordObjsLast] = wordObj;

                            wordObjsLast++;
                            wordObj = wordObjs[wordObjsLast];
                            wordObj.Index = lineFragObj.Index;
                            wordObj.pColor = lineFragObj.pColor;
                            wordObj.Rect = lineFragObj.Rect;
                            wordObj.Height = lineFragObj.Height;
                            wordObj.Width = lineFragObj.Width;
                            wordObj.charObjectsList = new charObjectList();
                        }
                    }
                    holder = holder.Next;
                }
                wordObj.Width = wordObj.charObjectsList.Last().Data.Rect.nRight - wordObj.charObjectsList.First().Data.Rect.nLeft;
                wordObjs[wordObjsLast] = wordObj;
            }
            // The array is trimmed to the words actually made.
            wordObjsMax = wordObjsLast;
            Array.Resize<WORDOBJECT>(ref wordObjs, wordObjsMax + 1);
        }
    }
}
