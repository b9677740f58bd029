using System.Drawing;

namespace TalraBex
{
    // Value types shared by clsTextFormat and BitmapAnalyzer. The code copies them, changes the
    // copy and writes it back, so they must stay structs.

    struct RECTSTRCT
    {
        public int nLeft;
        public int nTop;
        public int nRight;
        public int nBottom;
    }

    struct CHARSTRCT
    {
        public int index;
        public char chr;
        public RECTSTRCT Rect;
        public int Width;
        public int Height;
        public int FontHeight;
        public int FontAttribs;
        public int FontNumber;
    }

    struct WORDSTRCT
    {
        public int Index;
        public string Text;
        public RECTSTRCT Rect;
        public int Width;
        public int Height;
        public int CharCount;
        /// <summary>
        /// Copying a WORDSTRCT copies this reference, not the list it points to.
        /// </summary>
        public charStrctList CharObjsList;
    }

    struct LINEFRAGSTRCT
    {
        public int Index;
        public string Text;
        public RECTSTRCT Rect;
        public int Width;
        public int Height;
        public int WordCount;
        public wordStrctList WordObjsList;
        public int HasLine;
        public int HasParagraph;
        public int ParagraphIndex;
    }

    struct LINESTRCT
    {
        public int Index;
        public string Text;
        public RECTSTRCT Rect;
        public int Width;
        public int Height;
        public int BestHeight;
        public int NumBlankLinesBelow;
        public int LineFragCount;
        public lineFragStrctList LineFragObjsList;
    }

    struct PARAGRAPHSTRCT
    {
        public int Index;
        public string Text;
        public RECTSTRCT Rect;
        public int Width;
        public int Height;
        public int LineFragCount;
        public lineFragStrctList LineFragObjsList;
    }

    /// <summary>
    /// One ink pixel of the page; pCoords is 1-based, as pixArray is.
    /// </summary>
    struct PIXOBJECT
    {
        public Point pCoords;
        public int Propagated;
    }

    /// <summary>
    /// One connected shape: its pixels, box, type and the line it was put in.
    /// </summary>
    struct CHAROBJECT
    {
        public int Index;
        public int pColor;
        public RECTSTRCT Rect;
        public int Width;
        public int Height;
        /// <summary>
        /// Compared with the cType constants in ObjectTypeShown; any other value hides the shape
        /// unless all are shown.
        /// </summary>
        public int ObjType;
        public int IssueType;
        public int hasLine;
        /// <summary>
        /// pixObjectList is a class, so copies of one CHAROBJECT share a single pixel list; adding
        /// through a copy changes the original too.
        /// </summary>
        public pixObjectList pixObjectsList;
    }

    struct LINEOBJECT
    {
        public int Index;
        public int pColor;
        public RECTSTRCT Rect;
        public int Width;
        public int Height;
        public int AvgCharWidth;
        public int AvgCharHeight;
        public float AvgCharWidth_StdDev;
        public float AvgCharHeight_StdDev;
        /// <summary>
        /// charObjectList is a class, so every copy of this line shares one list of shapes.
        /// </summary>
        public charObjectList charObjectsList;
    }

    struct LINEFRAGOBJECT
    {
        public int Index;
        public int pColor;
        public RECTSTRCT Rect;
        public int Width;
        public int Height;
        public int AvgCharWidth;
        public int AvgCharHeight;
        public float AvgCharWidth_StdDev;
        public float AvgCharHeight_StdDev;
        public float AvgCharSpacePix;
        public float AvgCharSpacePix_StdDev;
        /// <summary>
        /// Shared by all copies of the fragment, as in LINEOBJECT.
        /// </summary>
        public charObjectList charObjectsList;
    }

    struct WORDOBJECT
    {
        public int Index;
        public int pColor;
        public RECTSTRCT Rect;
        public int Width;
        public int Height;
        /// <summary>
        /// Shared by all copies of the word.
        /// </summary>
        public charObjectList charObjectsList;
    }
}
