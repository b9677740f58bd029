using System;
using System.Drawing;

namespace TalraBex
{
    internal partial class BitmapAnalyzer
    {
        /// <summary>
        /// Reads the locked bitmap into pixArray (1-based [x, y]; ink 0, background RGB_WHITE),
        /// makes one pixel object for each ink pixel, and grows a shape from every ink pixel that
        /// no earlier shape has taken.
        /// </summary>
        public void ObjectsGet()
        {
            int x;
            int y;
            Color c;

            // The extra row and column let indexes run from 1; index 0 is never filled.
            pixArray = new byte[pixArrayCols + 1, pixArrayRows + 1];
            pixObjIndex = new int[pixArrayCols + 1, pixArrayRows + 1];
            pixObjInlist = new byte[pixArrayCols + 1, pixArrayRows + 1];
            pixObjsMax = 0;
            for (y = 1; y <= pixArrayRows; y++)
            {
                for (x = 1; x <= pixArrayCols; x++)
                {
                    c = GetPixel(x - 1, y - 1);
                    // Integer mean of the channels; (100 + 120 + 140) / 3 = 120, so that pixel
                    // counts as ink.
                    if ((c.R + c.G + c.B) / 3 < 128)
                    {
                        pixArray[x, y] = 0;
                        pixObjsMax++;
                        // Ink pixels are numbered from 1 in row order, top row first, left to
                        // right.
                        pixObjIndex[x, y] = pixObjsMax;
                    }
                    else
                    {
                        pixArray[x, y] = RGB_WHITE;
                    }
                }
            }

            // Slot 0 is unused, as in charObjs.
            pixObj = new PIXOBJECT[pixObjsMax + 1];
            for (y = 1; y <= pixArrayRows; y++)
            {
                for (x = 1; x <= pixArrayCols; x++)
                {
                    if (pixArray[x, y] != RGB_WHITE)
                    {
                        // Only ink pixels get a PIXOBJECT; pixObjIndex gives its slot.
                        pixObj[pixObjIndex[x, y]].pCoords = new Point(x, y);
                    }
                }
            }

            // A shape never holds more pixels than the page has ink, so the queue grows once.
            pixelInCharValues = null;
            pixelInCharSize = 0;
            pixelInCharInc = pixObjsMax + 1;

            for (y = 1; y <= pixArrayRows; y++)
            {
                for (x = 1; x <= pixArrayCols; x++)
                {
                    // The seed is marked before ObjectGet. A pixel already marked starts no new
                    // shape.
                    if (pixArray[x, y] != RGB_WHITE && pixObjInlist[x, y] != 1)
                    {
                        pixObjInlist[x, y] = 1;
                        this.ObjectGet(pixObjIndex[x, y]);
                    }
                }
            }
        } // ObjectsGet

        /// <summary>
        /// objShowAll wins over every other setting, and an overlap issue shows a shape whatever
        /// its type. An unknown type stays hidden.
        /// </summary>
        private bool ObjectTypeShown(CHAROBJECT charObj)
        {
            if (objShowAll) return true;
            if (ObjIssueOverlapShow && charObj.IssueType == cIssueOverlapsNeighbor) return true;
            switch (charObj.ObjType)
            {
                case cTypeNoise: return objNoiseShow;
                case cTypeGraph: return objGraphicsShow;
                case cTypeVLine: return objVlineShow;
                case cTypeHLine: return objHLineShow;
                case cTypeBox: return objBoxShow;
                case cTypeSmallText: return objSmallTextShow;
                case cTypeText: return objRegTextShow;
                case cTypeText_2X: return objText2XShow;
                case cTypeText_3X: return objText3XShow;
                case cTypeText_4X: return objText4XShow;
                case cTypeText_5X: return objText5XShow;
            }
            return false;
        }

        private Color RandomColor()
        {
            // Next never returns CLR_MAX. The int is read as packed ARGB, so the range sets alpha
            // too.
            return Color.FromArgb(rColor.Next(CLR_MIN, CLR_MAX));
        }

        private void ObjectPaint(CHAROBJECT charObj, Color c)
        {
            for (pixObjectListNode holder = charObj.pixObjectsList.First(); holder != null; holder = holder.Next)
            {
                // pCoords is 1-based and the bitmap 0-based, hence the - 1.
                SetPixel(holder.Data.pCoords.X - 1, holder.Data.pCoords.Y - 1, c);
            }
        }

        private void ObjectsPaint(charObjectList charObjects, Color c)
        {
            for (charObjectListNode holder = charObjects.First(); holder != null; holder = holder.Next)
            {
                ObjectPaint(holder.Data, c);
            }
        }

        /// <summary>
        /// Paints each shape whose type is shown in a colour of its own, or every shape white.
        /// </summary>
        public void ObjectsColor(bool paintAllWhite)
        {
            LockBitmap();
            // charObjs is 1-based, so the loop runs through charObjectsLast inclusive.
            for (int cIndex = 1; cIndex <= charObjectsLast; cIndex++)
            {
                if (paintAllWhite)
                    ObjectPaint(charObjs[cIndex], Color.White);
                else if (ObjectTypeShown(charObjs[cIndex]))
                    ObjectPaint(charObjs[cIndex], RandomColor());
            }
            UnlockBitmap();
        }

        /// <summary>
        /// Paints the shapes of lists 1 to last, each list in a colour of its own.
        /// </summary>
        private void ListsColor(int last, Func<int, charObjectList> listAt)
        {
            // listAt turns a 1-based index into that entry's list of shapes.
            LockBitmap();
            for (int index = 1; index <= last; index++)
            {
                ObjectsPaint(listAt(index), RandomColor());
            }
            UnlockBitmap();
        }

        public void WordsColor()
        {
            ListsColor(wordObjsLast, index => wordObjs[index].charObjectsList);
        }

        public void LineFragsColor()
        {
            ListsColor(lineFragObjsLast, index => lineFragObjs[index].charObjectsList);
        }

        public void LinesColor()
        {
            ListsColor(lineObjsLast, index => lineObjs[index].charObjectsList);
        }
    }
}
