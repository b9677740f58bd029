/*
 * Rebuilds plain or RTF text from OCR character results so that the output roughly keeps the
 * page's line breaks, vertical gaps and horizontal spacing. A caller passes a serialized result
 * string to FormatText or FormatTextRTF. LoadResults parses it into the Results field.
 * FormatResults groups characters into words, compares each word's size in image pixels with its
 * rendered size in the form's font through GDI calls, and turns the gaps between words and lines
 * into spaces and blank lines. The entry points also set Frm and FI, which FormatResults,
 * TextWidth and TextHeight read, so calling FormatResults directly needs LoadResults first and Frm
 * set. When no word yields a usable scale, the characters are emitted as they are, with line
 * tokens turned into CRLF.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using ESCommon;


namespace TalraBex
{
	
	internal class clsTextFormatPlain
	{
		/// <summary>
		/// Header of the parsed results; LoadResults fills NumItems, and FormatResults writes a
		/// pixels-per-metre figure into both resolution fields.
		/// </summary>
		public struct TOCRRESULTSHEADER
		{
			public int StructId;
			public int XPixelsPerInch;
			public int YPixelsPerInch;
			public int NumItems;
			public float MeanConfidence;
		}




		/// <summary>
		/// One recognized character: OCRCha is its code, a space or TOK_CHARLINE; XPos/YPos are the
		/// zero-based top-left pixel and XDim/YDim its width and height, as LoadResults derives
		/// them.
		/// </summary>
		public struct TOCRRESULTSITEM
		{
			public short StructId;
			public short OCRCha;
			public float Confidence;
			public short XPos;
			public short YPos;
			public short XDim;
			public short YDim;
		}




		/// <summary>
		/// Item is filled in input order, so the characters of one word sit at consecutive indices.
		/// </summary>
		public struct TOCRRESULTS
		{
			public TOCRRESULTSHEADER Hdr;
			public TOCRRESULTSITEM[] Item;
		}
		/// <summary>
		/// A run of non-separator items. ResultsInd is the index of its first item. Min/Max are its
		/// bounding box in image pixels, with X shifted so the leftmost character on the page is 0
		/// when LeftMargin is false. abc holds the first character's A width, the last one's C
		/// width and, in B, the rendered width minus those two, in font pixels.
		/// </summary>
		public struct WORDINFO
		{
			public string Text;
			public int LineNo;
			public int ResultsInd;
			public int MinX;
			public int MaxX;
			public int MinY;
			public int MaxY;
			public ABCFLOAT abc;
		}
		
		/// <summary>
		/// Same field order as the GDI ABCFLOAT filled by GetCharABCWidthsFloat: A is the space
		/// before the glyph, B the glyph itself, C the space after it.
		/// </summary>
		public struct ABCFLOAT
		{
			public float abcfA;
			public float abcfB;
			public float abcfC;
		}
		
		/// <summary>
		/// Layout switches set by the two public entry points; MinXSpaceFac and MinYSpaceFac scale
		/// the gap thresholds for extra spaces and blank lines.
		/// </summary>
		public struct FORMATINFO
		{
			public string FontName;
			public float FontSize;
			public bool FontBold;
			public bool FontItalic;
			public bool FormatText;
			public bool CollapseY;
			public bool LeftMargin;
			public float MinXSpaceFac;
			public float MinYSpaceFac;
		}
		/// <summary>
		/// Matches the Win32 SIZE filled by the text extent calls, in device pixels.
		/// </summary>
		public struct SIZE
		{
			public int cx;
			public int cy;
		}
		public const int gMAXSHORT = 32767;
		/// <summary>
		/// Start values for the running minima and maxima of word bounds.
		/// </summary>
		public const int gMAXLONG = 2147483647;
		public const int gMINLONG = -2147483647;

		
		/// <summary>
		/// Multiplier on the font's line height in image pixels, giving the vertical step used to
		/// count blank lines.
		/// </summary>
		public const float LINE_ADJUST = 1.45f;


		/// <summary>
		/// Separates the fields within one result line of the input string.
		/// </summary>
		public const char TOK_CHARPARAM = '\u0001';
		/// <summary>
		/// Code of an item that marks a line break; it ends a word and advances the line number.
		/// </summary>
		public const char TOK_CHARLINE = '\u0002';

		public const char CHAR_CR = '\r';
		public const char CHAR_SPACE = ' ';
		public const string CHAR_CRLF = "\r\n";

		/// <summary>
		/// Filled by LoadResults and read by FormatResults and isBadChar, so LoadResults must run
		/// first.
		/// </summary>
		private TOCRRESULTS Results;
		private string gTextOut;
		private FORMATINFO FI;
		/// <summary>
		/// Set by the entry points; TextWidth and TextHeight measure with this form's font.
		/// </summary>
		private System.Windows.Forms.Form Frm;
		
		[DllImport("gdi32.dll", EntryPoint = "SelectObject")]
		private static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);
		
		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		private static extern int DeleteObject(IntPtr hObject);
		
		/// <summary>
		/// The ANSI variants marshal strings as single-byte text, and the counts passed are
		/// character counts.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "GetCharABCWidthsFloatA")]
		private static extern int GetCharABCWidthsFloatA(IntPtr hdc, int iFirstChar, int iLastChar, ref ABCFLOAT lpABCF);
			
		[DllImport("gdi32.dll", EntryPoint = "GetTextExtentExPointA")]
		private static extern int GetTextExtentExPointA(IntPtr hdc, string lpszStr, int cchString, int nMaxExtent, ref int lpnFit, ref int alpDx, ref SIZE lpSize);

		/// <summary>
		/// This overload takes the per-character extent array as IntPtr, so IntPtr.Zero can be
		/// passed when only the fit count is needed.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "GetTextExtentExPointA")]
		private static extern int GetTextExtentExPointA(IntPtr hdc, string lpszStr, int cchString, int nMaxExtent, ref int lpnFit, IntPtr alpDx, ref SIZE lpSize);

		[DllImport("gdi32.dll", EntryPoint = "GetTextExtentPoint32A")]
		private static extern int GetTextExtentPoint32A(IntPtr hdc, string lpsz, int cbString, ref SIZE lpSize);

		/// <summary>
		/// Applies fixed layout settings on every call, then parses chars and lays it out with
		/// XPelsPerInch as the image resolution. AvgLineHeight is the expected character height in
		/// image pixels, used to judge characters. Returns an empty string for empty chars; if
		/// parsing stored no items, FormatResults returns null and that is passed through.
		/// </summary>
		public string FormatText(System.Windows.Forms.Form frm, string chars, int XPelsPerInch, int AvgLineHeight)
		{
			Frm = frm;
			gTextOut = "";
			FI.FormatText = true;  // True: Interprets results and preserves line spacing and proportional font widths
			FI.LeftMargin = false;  // True: preserves left margin; False: left aligns to first character found
			FI.CollapseY = false;   // True: truncates vertical white space; False: preserves some large amounts of vertical white space
			FI.MinXSpaceFac = 1.6f;
			FI.MinYSpaceFac = 1.5f;

			if (LoadResults(chars))
			{
				gTextOut = FormatResults(frm, XPelsPerInch, AvgLineHeight);
			}

			return gTextOut;
		}


		/// <summary>
		/// Lays out the text as FormatText does, taking the resolution from the bitmap, then wraps
		/// it in RTF whose page size is the bitmap size converted from pixels to twips at its
		/// horizontal DPI. Spacing is measured with the form's font, while the RTF declares Courier
		/// New at 10 points.
		/// </summary>
		public string FormatTextRTF(System.Windows.Forms.Form frm, string chars, Bitmap Bmp, int AvgLineHeight, bool collapseMargins = false)
		{
			Font fnt;
			string fontName = "Courier New";
			int fontSize = 10;   // in points
			int dpi = (int)Bmp.HorizontalResolution;
			PixelConverter pc = new PixelConverter(dpi);
			
			Frm = frm;
			gTextOut = "";
			FI.FormatText = true;  // True: Interprets results and preserves line spacing and proportional font widths
			FI.LeftMargin = false;  // True: preserves left margin; False: left aligns to first character found
			FI.CollapseY = false;   // True: truncates vertical white space; False: preserves some large amounts of vertical white space
			FI.MinXSpaceFac = 1.6f;
			FI.MinYSpaceFac = 1.5f;

			if (LoadResults(chars))
			{
				float leftMarg = 75f;
				float rightMarg = 75f;
				
				fnt = new Font(fontName, fontSize);
				// Creates the RTF builder
				RTF.RTFBuilder rtf = new RTF.RTFBuilder(fontName, fontSize * 2, "fnil");
				
				// The vertical resolution goes into the XPelsPerInch parameter, which
				// FormatResults uses to scale the minimum word height.
				gTextOut = FormatResults(frm, (int) Bmp.VerticalResolution, AvgLineHeight);

				rtf.PaperSize(pc.ToTwips(Bmp.Width), pc.ToTwips(Bmp.Height));
				// 75 pixels left and right, converted at the bitmap's DPI; the top and bottom
				// margins are zero.
				rtf.PageMargins(pc.ToTwips((int) leftMarg), pc.ToTwips((int) rightMarg), 0, 0);
				rtf.Font(fnt.Name, "fnil");
				// RTF font sizes are in half-points, hence the doubling.
				rtf.FontSize(fnt.Size * 2);
				fnt.Dispose();
				rtf.Append(gTextOut);
				
				gTextOut = rtf.ToString();
			}

			return gTextOut;
		}



		
		/// <summary>
		/// Parses CR-separated lines. The first gives the expected item count and sizes Item. Each
		/// later line holds character, left, top, right and bottom, separated by TOK_CHARPARAM,
		/// with 1-based inclusive coordinates. Lines whose first field is empty are skipped, and
		/// NumItems is then reset to the count actually stored. Returns false only for an empty
		/// string.
		/// </summary>
		public bool LoadResults(string chars)
		{
			
			bool r = false;
			int itemCount = 0;
			int resItem;
			
			Results.Hdr.NumItems = - 1;

			if (chars != "")
			{
				string[] lines = chars.Split(CHAR_CR);
				foreach (string line in lines)
				{
					if (Results.Hdr.NumItems == - 1)
					{
						Results.Hdr.NumItems = Convert.ToInt32(line);
						Results.Item = new TOCRRESULTSITEM[Results.Hdr.NumItems];
					}
					else
					{
						string[] items = line.Split(TOK_CHARPARAM);
						if (items[0] != "")
						{
							resItem = (int) items[0][0];
							Results.Item[itemCount].OCRCha = (short) resItem;
							
							// Example: left 10 and right 14 give XPos 9 and XDim 14 - 9 = 5, the
							// inclusive width in zero-based pixels.
							Results.Item[itemCount].XPos = (short) (Convert.ToInt32(items[1]) - 1);
							Results.Item[itemCount].YPos = (short) (Convert.ToInt32(items[2]) - 1);
							Results.Item[itemCount].XDim = (short) (Convert.ToInt32(items[3]) - Results.Item[itemCount].XPos);
							Results.Item[itemCount].YDim = (short) (Convert.ToInt32(items[4]) - Results.Item[itemCount].YPos);
							
							itemCount = itemCount + 1;
						}
					}
				}
				Results.Hdr.NumItems = itemCount;
				r = true;
			}

			return r;
		}



		public string FormatResults(System.Windows.Forms.Form frm, int XPelsPerInch, int AvgLineHeight) {
			char col;
			byte charCode;
			int n;
			int i;
			int j;
			int gx;
			int LgNumChars;
			int LgFH;
			float LgAvePixelsPerChar;
			float LgAveLineHeight;
			int NumWords;
			
			int MinMinY;
			int MaxMaxY;
			int gscx;
			int gscy = 0;
			float LineOffsetY;
			int LineHeight;
			
			string formattedResultsStr = null;
			string fmtLine;
			int nFit;
			int nFit2 = 0;
			int ScaledPos;
			int InitSpaceCnt;
			float SpaceWidth;
			float LowCaseHeight;
			bool DoIt;
			float FontRatio;

			WORDINFO[] Word = null;

			ABCFLOAT[] lpABCFloat = null;
			bool TotalSuccess;
			int NumBadChars;
			int NumChars;
			float PercentBad;
			int FmtHdrSize;
			string pad = new string(' ', 1000);
			
			int pppx;
			SIZE resultsWidthSz = default(SIZE);
			SIZE resultsHeightSz = default(SIZE);
			
			IntPtr hDC = default(IntPtr);
			
			System.Drawing.Graphics g = null;
			
			
			// Pixels per metre: 300 dpi gives 300 / 2.54 * 100 = 11811.
			pppx = (int) ((float) (XPelsPerInch / 2.54) * 100f);
			
			Results.Hdr.YPixelsPerInch = pppx;
			Results.Hdr.XPixelsPerInch = pppx;

			// Nothing to lay out; callers receive null.
			if (Results.Hdr.NumItems <= 0) return null;
			
			col = ' ';

			// A device context from the form is needed because the extent and ABC calls below
			// measure text in the font selected into it.
			g = frm.CreateGraphics();
			g.PageUnit = GraphicsUnit.Pixel;
			
			hDC = g.GetHdc();
			// Selects a new HFONT made from the form's font. The matching SelectObject at the end
			// restores the old font and returns this handle, so DeleteObject can free it.
			IntPtr hOldFont = SelectObject(hDC, frm.Font.ToHfont());
			TotalSuccess = false;
			if (this.FI.FormatText)
			{
				// Word grows in steps of this size as words are found.
				int WordAllocInc = 500;
				
				Word = new WORDINFO[WordAllocInc];
				gx = gMAXLONG;
				i = 0;
				j = 0;
				Word[i].Text = "";
				
				// first read the whole sucker into words
				n = 0;
				while (n <= Results.Hdr.NumItems - 1)
				{
					col = (char) (Results.Item[n].OCRCha);
					// TOK_CHARLINE starts a new line number, and both it and a space end the current
					// word. Consecutive separators never create empty words. There is always at least
					// one spare slot, because Word[i] is written before the next check.
					if (col == TOK_CHARLINE || col == CHAR_SPACE) {
						if (col == TOK_CHARLINE) {
							j = j + 1;
						}
						if (Word[i].Text != "") {
							i = i + 1;
							Word[i].Text = "";
							if (i >= Word.Length - 1) Array.Resize(ref Word, i + WordAllocInc);
						}
					} else {
						if (Word[i].Text == "")
							Word[i].ResultsInd = n;
						Word[i].Text += col;
						Word[i].LineNo = j;
						if (this.Results.Item[n].XPos < gx)
							gx = Results.Item[n].XPos;
					}
					
					n = n + 1;
				}
				// Closes the last word when the input did not end on a separator, so NumWords
				// counts it.
				if (Word[i].Text != "") {
					i = i + 1;
					j = j + 1;
				}
				
				NumWords = i;
				// Trims the array to exactly NumWords entries, dropping the spare empty slot.
				if (Word.Length > NumWords - 1) Array.Resize(ref Word, NumWords);
				
				// Per-call cache of ABC widths indexed by single-byte character code; an entry
				// whose B is 0 counts as not yet fetched.
				lpABCFloat = new ABCFLOAT[256];
				
				// Spacing requirements
				FmtHdrSize = (int) ((pppx * 6 / 11811f) + 0.9999); // minimum low case string height to consider in pixels
				
				// LgNumChars and LgAvePixelsPerChar count and sum the rendered-to-image width
				// ratio of usable words; LgFH and LgAveLineHeight do the same for heights.
				LgNumChars = 0;
				LgFH = 0;
				LgAvePixelsPerChar = 0;
				LgAveLineHeight = 0;
				
				for (i = 0; i <= NumWords - 1; i++)
				{
					DoIt = false;
					NumBadChars = 0;
					NumChars = 0;
					
					Word[i].MinX = gMAXLONG;
					Word[i].MaxX = gMINLONG;
					Word[i].MinY = gMAXLONG;
					Word[i].MaxY = gMINLONG;
					
					// A word's characters are the consecutive items from ResultsInd, because words
					// are built from uninterrupted runs.
					for (n = Word[i].ResultsInd; n <= Word[i].ResultsInd + Word[i].Text.Length - 1; n++)
					{
						if (this.Results.Item[n].XPos < Word[i].MinX)
							Word[i].MinX = Results.Item[n].XPos;
						if (this.Results.Item[n].XPos + this.Results.Item[n].XDim - 1 > Word[i].MaxX)
							Word[i].MaxX = Results.Item[n].XPos + Results.Item[n].XDim - 1;
						if (this.Results.Item[n].YPos < Word[i].MinY)
							Word[i].MinY = Results.Item[n].YPos;
						if (this.Results.Item[n].YPos + this.Results.Item[n].YDim - 1 > Word[i].MaxY)
							Word[i].MaxY = Results.Item[n].YPos + Results.Item[n].YDim - 1;
						
						NumChars++;
						
						NumBadChars = NumBadChars + isBadChar(AvgLineHeight, n);
					}

					// NumChars is at least 1 because every word has text. DoIt is set when more
					// than a fifth of the characters fail isBadChar's test, which keeps the word
					// out of the averages below.
					PercentBad = NumBadChars / (float) NumChars * 100;

					// ignore crap
					if (PercentBad > 20) DoIt = true;
					
					// Without a left margin, X bounds are taken relative to gx, the leftmost
					// character on the page, so the first column lands at 0.
					if (!FI.LeftMargin)
					{
						Word[i].MinX = Word[i].MinX - gx;
						Word[i].MaxX = Word[i].MaxX - gx;
					}
					
					gscx = 0;
					
					// A single character's rendered width is its cached B width. Its height is not
					// measured (gscy 0), so it adds nothing to the height average, and gscx stays
					// 0 if the call fails.
					if (Word[i].Text.Length == 1)
					{
						// The byte cast keeps the index inside the 256-entry cache.
						charCode = (byte) Word[i].Text[0];
						
						if (lpABCFloat[charCode].abcfB != 0)
						{
							Word[i].abc = lpABCFloat[charCode];
							gscx = (int) lpABCFloat[charCode].abcfB;
						}
						else
						{
							if (GetCharABCWidthsFloatA(hDC, charCode, charCode, ref lpABCFloat[charCode]) != 0)
							{
								Word[i].abc = lpABCFloat[charCode];
								gscx = (int) lpABCFloat[charCode].abcfB;
							}
						}
						
						gscy = 0;
					}
					else
					{
						// Longer words take the full extent, then subtract the first character's A
						// and the last one's C so that B approximates the inked width; for
						// example, extent 50 with A 2 and C 3 gives 45.
						if (GetTextExtentPoint32A(hDC, Word[i].Text, Word[i].Text.Length, ref resultsWidthSz) != 0)
						{
							gscx = resultsWidthSz.cx;
							gscy = resultsWidthSz.cy;
							
							Word[i].abc.abcfA = 0;
							Word[i].abc.abcfB = gscx;
							Word[i].abc.abcfC = 0;
							
							charCode = (byte) Word[i].Text[0];
							
							if (lpABCFloat[charCode].abcfB != 0)
							{
								Word[i].abc.abcfA = lpABCFloat[charCode].abcfA;
								Word[i].abc.abcfB = Word[i].abc.abcfB - lpABCFloat[charCode].abcfA;
							}
							else
							{
								if (GetCharABCWidthsFloatA(hDC, charCode, charCode, ref lpABCFloat[charCode]) != 0)
								{
									Word[i].abc.abcfA = lpABCFloat[charCode].abcfA;
									Word[i].abc.abcfB = Word[i].abc.abcfB - lpABCFloat[charCode].abcfA;
								}
							}
							
							charCode = (byte) Word[i].Text[Word[i].Text.Length - 1];
							
							if (lpABCFloat[charCode].abcfB != 0)
							{
								Word[i].abc.abcfC = lpABCFloat[charCode].abcfC;
								Word[i].abc.abcfB = Word[i].abc.abcfB - lpABCFloat[charCode].abcfC;
							}
							else
							{
								if (GetCharABCWidthsFloatA(hDC, charCode, charCode, ref lpABCFloat[charCode]) != 0)
								{
									Word[i].abc.abcfC = lpABCFloat[charCode].abcfC;
									Word[i].abc.abcfB = Word[i].abc.abcfB - lpABCFloat[charCode].abcfC;
								}
							}
							
							gscx = (int) Word[i].abc.abcfB;
							
						}
					}
					
					
					// Only words with a measured width and not flagged bad feed the averages. Each
					// adds its ratio of font pixels to image pixels, for example 45 / 90 = 0.5.
					// Heights count only for words at least FmtHdrSize pixels tall.
					if (!DoIt && gscx > 0)
					{
						LgNumChars = LgNumChars + 1;
						
						LgAvePixelsPerChar = LgAvePixelsPerChar + (gscx / (Word[i].MaxX - (float) Word[i].MinX + 1));
						
						if (gscy > 0 & Word[i].MaxY - Word[i].MinY + 1 >= FmtHdrSize)
						{
							LgFH = LgFH + 1;
							LgAveLineHeight = LgAveLineHeight + (gscy / (Word[i].MaxY - (float) Word[i].MinY + 1));
						}
					}
				}
				
				lpABCFloat = null;
				
				// If no word qualified, TotalSuccess stays false and the plain fallback below is
				// used.
				if (LgNumChars != 0 && LgAvePixelsPerChar > 0)
				{
					
					LgAvePixelsPerChar = LgAvePixelsPerChar / LgNumChars;
					
					if (LgFH != 0 && LgAveLineHeight > 0)
					{
						LgAveLineHeight = LgAveLineHeight / LgFH;
					}
					else
					{
						// Without usable heights, the height ratio is taken as twice the width
						// ratio.
						LgAveLineHeight = (2 * LgAvePixelsPerChar);
					}
					
					// Width of one space in the form font, in pixels, found as the difference of
					// two measured strings.
					SpaceWidth = TextWidth("H H") - TextWidth("HH");
					
					LowCaseHeight = TextHeight(CHAR_SPACE.ToString());
					
					// Horizontal threshold per pixel of word height: one space in image pixels
					// (SpaceWidth / LgAvePixelsPerChar) times MinXSpaceFac, divided by the font
					// height.
					FontRatio = SpaceWidth * this.FI.MinXSpaceFac / LgAvePixelsPerChar / LowCaseHeight;
					
					// The font's line height in image pixels is LowCaseHeight / LgAveLineHeight.
					// For example, 20 / 0.5 = 40 gives LineOffsetY 60 and LineHeight (int)(40 *
					// 1.45) = 58. Gaps above LineOffsetY add blank lines, one per LineHeight.
					LineOffsetY = this.FI.MinYSpaceFac / LgAveLineHeight * LowCaseHeight;
					
					LineHeight = (int) (LowCaseHeight / LgAveLineHeight * LINE_ADJUST);
					
					formattedResultsStr = "";
					
					i = 0;
					j = Word[i].LineNo;
					
					// GetY Inter-line spacing for the first line
					MaxMaxY = Word[0].MaxY;
					
					// Top margin: when the first word's top is below LineOffsetY, one break is
					// emitted per LineHeight until its top is passed; MinY 150 with LineHeight 58
					// gives 3 breaks.
					if (!FI.CollapseY)
					{
						MinMinY = Word[0].MinY;
						if (MinMinY > LineOffsetY)
						{
							while (MinMinY > 0)
							{
								formattedResultsStr += CHAR_CRLF;
								MinMinY -= LineHeight;
							}
						}
					}

					// Each pass of the outer loop writes one output line from the words that share
					// line number j.
					while (i < NumWords)
					{
						if (i > 0)
						{
							// The gap runs from the MaxY of the previous line's first word to this
							// word's top. With LineHeight 58, a gap of 130 adds 2 breaks (130, 72,
							// 14) on top of the line's own CRLF. CollapseY adds at most one.
							if (Word[i-1].LineNo != Word[i].LineNo)
							{
								// if a blank line has been skipped compensate for it
								MinMinY = Word[i].MinY - MaxMaxY;
								
								if (MinMinY > LineOffsetY)
								{
									if (FI.CollapseY)
									{
										formattedResultsStr += CHAR_CRLF;
									}
									else
									{
										while (MinMinY > LineHeight)
										{
											formattedResultsStr += CHAR_CRLF;
											MinMinY -= LineHeight;
										}
									}
								}
								// j is taken from the word, not incremented, because empty lines
								// make line numbers skip.
								j = Word[i].LineNo;
								MaxMaxY = Word[i].MaxY;
							}
						}
						fmtLine = "";
						nFit = 0;
						do
						{
							// Stops at the first word of the next line, leaving i on it for the
							// outer loop.
							if (Word[i].LineNo != j)
							{
								break;
							}
							
							if (i > 0)
							{
								DoIt = Word[i-1].LineNo == j;
							}
							else
							{
								DoIt = false;
							}
							

							// gx is the gap to the previous word on the line, or the distance from
							// the left edge for the line's first word. Words on the same line get
							// at least one space between them.
							if (DoIt)
							{
								gx = Word[i].MinX - Word[i-1].MaxX;
								InitSpaceCnt = 1;
							}
							else
							{
								gx = Word[i].MinX;
								InitSpaceCnt = 0;
							}

							// When the gap exceeds FontRatio times the word height, the word is
							// placed by column instead. Its MinX is scaled to font pixels minus
							// its A width, and the number of pad spaces that fit between the
							// current line width nFit and that position replaces the default
							// count.
							if (gx > FontRatio * (Word[i].MaxY - Word[i].MinY + 1))
							{
								ScaledPos = (int) ((Word[i].MinX * LgAvePixelsPerChar) - Word[i].abc.abcfA);
								if (ScaledPos > nFit)
								{
									if (GetTextExtentExPointA(hDC, pad, pad.Length, ScaledPos - nFit, ref nFit2, System.IntPtr.Zero, ref resultsHeightSz) != 0)
									{
										if (nFit2 > 0)
											InitSpaceCnt = nFit2;
									}
								}
							}
							
							string sp = new string(' ', InitSpaceCnt);
							fmtLine = fmtLine + sp + Word[i].Text;
							
							// nFit tracks the rendered width of the line so far, so the next
							// position is measured from where the text ends.
							if (GetTextExtentPoint32A(hDC, fmtLine, fmtLine.Length, ref resultsHeightSz) != 0)
							{
								nFit = resultsHeightSz.cx;
							}

							i = i + 1;
						} while (i < NumWords);
						formattedResultsStr = formattedResultsStr + fmtLine + CHAR_CRLF;
						
						j = j + 1;
                        
					}
					
					// Drops the CRLF that follows the last line.
					if (formattedResultsStr.Substring(formattedResultsStr.Length-2,2) == CHAR_CRLF)
						formattedResultsStr = formattedResultsStr.Substring(0, formattedResultsStr.Length - 2);
				
				
					TotalSuccess = true;
				}
				else
				{
					TotalSuccess = false;
				}
			}

			// Fallback: all characters in input order, with TOK_CHARLINE written as CRLF and
			// spaces kept.
			if (!TotalSuccess) {
				formattedResultsStr = "";
				
				n = 0;
				
				while (n <= Results.Hdr.NumItems - 1)
				{
					col = (char) (Results.Item[n].OCRCha);
					if (col == TOK_CHARLINE) {
						formattedResultsStr += CHAR_CRLF;
					} else {
						formattedResultsStr += col;
					}
					
					n = n + 1;
				}
				
			}
			
			// Runs before ReleaseHdc: it restores the old font and deletes the HFONT that ToHfont
			// created.
			DeleteObject(SelectObject(hDC, hOldFont));

			g.ReleaseHdc(hDC);
			g.Dispose();

			return formattedResultsStr;
		}


		/// <summary>
		/// Returns 0 for a plausible character and 1 otherwise. A character is plausible when its
		/// height is within half of AvgLineHeight either way (30 allows 15 to 45), its code lies
		/// between 0x30 and 0x7A, and it is not one of the codes listed in the switch.
		/// </summary>
		public int isBadChar(int AvgLineHeight, int ItemNo)
		{
			int r = 1;
			
			int MinAveLFH = (int) (AvgLineHeight * 0.5f);
			if (Results.Item[ItemNo].YDim >= (AvgLineHeight - MinAveLFH) && Results.Item[ItemNo].YDim <= AvgLineHeight + MinAveLFH)
			{
				
				if (Results.Item[ItemNo].OCRCha > 0x2F && Results.Item[ItemNo].OCRCha < 0x7b)
				{
					
					switch (Results.Item[ItemNo].OCRCha) {
						case 0x31: 
						case 0x3a:
						case 0x3b:
						case 0x3c:
						case 0x3d:
						case 0x3E:
						case 0x3F:
						case 0x40:
						case 0x49:
						case 0x4a:
						case 0x4b:
						case 0x5b:
						case 0x5c:
						case 0x5d:
						case 0x5E:
						case 0x5F:
						case 0x60:
						case 0x66:
						case 0x69:
						case 0x6a:
						case 0x6c:
						case 0x74:
							break;
						default:
							r = 0;
							break;
					}
				}
			}
			
			return r;
		}


		/// <summary>
		/// Measures in pixels with GDI+ on a new Graphics from Frm; the typographic format leaves
		/// out the padding MeasureString adds by default.
		/// </summary>
		public float TextWidth(string txt)
		{
			using (Graphics g = Frm.CreateGraphics())
			{
				g.PageUnit = GraphicsUnit.Pixel;
				
				SizeF size = g.MeasureString(txt, Frm.Font, -1, StringFormat.GenericTypographic);
				
				return size.Width;
			}
		}


		/// <summary>
		/// Height of txt in the form font; FormatResults measures a single space to get the font's
		/// line height.
		/// </summary>
		public float TextHeight(string txt)
		{
			using (Graphics g = Frm.CreateGraphics())
			{
				g.PageUnit = GraphicsUnit.Pixel;
				 
				SizeF size = g.MeasureString(txt, Frm.Font, -1 , StringFormat.GenericTypographic);
				
				return size.Height;
			}
		}
	}


}
