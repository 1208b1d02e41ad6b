/*
 * Draws a shrunken, zoomable picture of one code file into a scrollable control and converts
 * between mouse positions, document lines and columns. The central shared state is LineMaps, which
 * maps each drawn row to a document line index; calculateVisLines rebuilds it from the code-model
 * zoom level, and painting, hit testing and scrolling all read it, so it must be rebuilt after
 * that zoom changes. The font zoom sets mainFont and lineHeight, which every row calculation
 * divides by. Many methods use theControl without checking it, so SetControl must run before
 * drawing or scrolling. The class also works with Visual Studio: it reads the editor's scroll
 * range to draw a viewport band, opens documents at a line, and toggles line markers.
 */
using System;
using System.Windows.Forms;
using System.Configuration.Install;
using System.Drawing;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Collections;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using BraraVan;
using EnvDTE;
namespace Lantero.CodeSummarizer
{
	#region CodeView Class
	/// <summary>
	/// Summary description for CodeView.
	/// </summary>
	public class CodeView
	{
		/// <summary>
		/// Pixels added to the x position of every DrawString call; each highlight rectangle
		/// measured from the text is shifted by the same amount so that it lines up with the
		/// glyphs.
		/// </summary>
		private const int TextOffsetX = 3;
		/// <summary>
		/// Marker type passed to FindMarkerByLineIndex and CreateLineMarker when SetCodeMarkerAt
		/// toggles a marker from a margin click.
		/// </summary>
		private const int LineMarkerType = 3;
		public BraraVan.CMScrollableControl theControl;
		private CMFocalPoint theFocalPoint;
		private CodeFile theCodeFile;
		public int zoomFontValue;
		public int zoomCodeModelValue;
		/// <summary>
		/// Width comes from the widest line plus both margins, with a floor of 200. Height adds one
		/// full client height after the last row, so the last line can be scrolled to the top.
		/// </summary>
		private Size documentSize;
		/// <summary>
		/// Cached index of the widest line. -1 means it has not been measured yet, and
		/// CalculateDocSize then scans every line to find it.
		/// </summary>
		private int longestLine;
		/// <summary>
		/// Read from the code file only in InitCodeView, so lines added later are not drawn until
		/// the next init.
		/// </summary>
		private int nTotalLines;
		/// <summary>
		/// Number of rows shown at the current code-model zoom. After calculateVisLines it equals
		/// LineMaps.Count.
		/// </summary>
		private int nVisibleLines;
		/// <summary>
		/// Document line marked by the current-line triangle in the margin; -1 when there is none.
		/// </summary>
		public int currentLineIndex;
		public CMCodeElement currentFunction;
		public CMCodeElement currentCodeElement;
		private ArrayList marginMarkers;
		/// <summary>
		/// Left margin width in pixels. Text starts after it, and a click with X from 0 to this
		/// value counts as a margin click.
		/// </summary>
		private int marginX;
		private int marginY;
		private Font mainFont;
		private Color maintTextColor;
		private Color markedLineBGColor;
		private Brush mainBrush, currLineBGBrush, mainBGBrush;
		private Brush highlightBrush, caretLineBrush;
		private Brush currSelBGBrush, searchBGBrush, blockFirstLineBrush, blockFirstLineBrush2;
		private Brush braceTextBrush, braceBGBrush;
		private Brush leftMarginBGBrush;
		private Pen funcFramePen, curFuncFramePen, viewPortPen;
		/// <summary>
		/// Colour rows indexed by CodeLine.ZoneColorIndex and used to shade method bodies. The
		/// table has nine rows, so that index must be between 0 and 8.
		/// </summary>
		private int[,] zoneColors = new int[9, 3] { { 90, 128, 192 }, { 180, 128, 60 }, { 90, 172, 192 }, { 180, 128, 60 }, { 90, 192, 128 }, { 90, 140, 192 }, { 90, 192, 90 }, { 180, 178, 60 }, { 90, 192, 172 } };
		/// <summary>
		/// Row-to-line table: entry r holds the document line index drawn in row r, as a boxed int.
		/// Every y-to-line conversion indexes into it.
		/// </summary>
		private ArrayList LineMaps = new ArrayList();
		/// <summary>
		/// Document line whose text DrawDocument paints with highlightBrush; -1 when no line is
		/// highlighted.
		/// </summary>
		public int hightLineIndex = -1;
		//for the new 'Pin' process
		private int pinLine; //line index
		/// <summary>
		/// Window-relative point recorded together with pinLine, so setScrollForPinPosition can
		/// scroll the same line back under the same point after the layout changes.
		/// </summary>
		private Point pinPosition; //position relative to the window
		/// <summary>
		/// Height of mainFont. Every row calculation divides or multiplies by it, so it must not be
		/// zero.
		/// </summary>
		public int lineHeight;
		/// <summary>
		/// Top and bottom of the editor's visible range, from GetVisibleLinesInTextEditor. They are
		/// compared against document line indexes for the viewport band.
		/// </summary>
		private int visLineTop;
		private int visLineBottom;
		/// <summary>
		/// All four fields are set to -1 when nothing is selected. DrawDocument shades lines from
		/// iStartLine to iEndLine.
		/// </summary>
		public TextSpan curSelection;
		private int caretLine = -1; //-1 means the caret is not on view yet.
		public bool bSelecting;
		public TextPosition orgSelPosition;
		public bool bShowLineLabel;
		public bool bShowCurSelMarkers = true;
		public bool bShowSearchMarkers = true;
		/// <summary>
		/// Labels tied to single lines. DrawLineLabels positions, stacks and merges them while
		/// painting, and GetHoverLineLabel hit-tests them.
		/// </summary>
		public ArrayList lineLabels = new ArrayList();
		/// <summary>
		/// Shared drawing format that holds the tab stops. Every measuring helper clones it, so
		/// measured rectangles match the text DrawString places.
		/// </summary>
		private StringFormat stringFormat;
		public bool bShowViewPort;
		public bool bShowCaretLine;

		/// <summary>
		/// Runs InitCodeView with default zooms. At this point no control is attached, so
		/// CalculateDocSize and SetStringFormat do nothing until they are called again.
		/// </summary>
		public CodeView(CodeFile codefile)
		{
			theCodeFile = codefile;
			InitCodeView(false);
		}

		/// <summary>
		/// Only swaps the reference. nTotalLines, LineMaps and the cached longestLine still
		/// describe the previous file until InitCodeView runs again.
		/// </summary>
		public void SetCodeFile(CodeFile codefile)
		{
			this.theCodeFile = codefile;
		}

		/// <summary>
		/// Rebuilds fonts, brushes, row maps and document size from the current file. With brefresh
		/// true the two zoom values are kept; otherwise the font zoom is reset to 1 and the
		/// code-model zoom to 10, which isLineVisible treats as showing every line.
		/// </summary>
		public void InitCodeView(bool brefresh)
		{
			documentSize = new Size(0, 0);
			if (!brefresh)
			{
				this.zoomFontValue = 1;
				this.zoomCodeModelValue = 10;
			}
			marginMarkers = new ArrayList();
			// The font size in points equals zoomFontValue, so a zoom of 1 gives a 1-point font.
			mainFont = new Font("Courier New", zoomFontValue, FontStyle.Regular);
			this.maintTextColor = Color.Black;
			mainBrush = Brushes.Black;
			highlightBrush = Brushes.Red;
			currLineBGBrush = new SolidBrush(Color.LightBlue);
			mainBGBrush = new SolidBrush(Color.Gray);
			funcFramePen = new Pen(Color.Black, 1);
			curFuncFramePen = new Pen(Color.DarkRed, 1);
			viewPortPen = new Pen(Color.BlueViolet);
			currSelBGBrush = new SolidBrush(Color.Yellow);
			searchBGBrush = new SolidBrush(Color.Orange);
			blockFirstLineBrush = new SolidBrush(Color.FromArgb(255, 255, 255, 255));
			blockFirstLineBrush2 = new SolidBrush(Color.Beige);
			braceTextBrush = new SolidBrush(Color.Black);
			braceBGBrush = new SolidBrush(Color.FromArgb(255, 225, 255, 255));
			this.leftMarginBGBrush = new SolidBrush(SystemColors.ControlDark);
			this.caretLineBrush = new SolidBrush(Color.SkyBlue);
			lineHeight = mainFont.Height;

			// These counts must be set before calculateVisLines and CalculateDocSize, which loop
			// over nTotalLines and use nVisibleLines.
			nTotalLines = theCodeFile.GetLineCount();
			nVisibleLines = nTotalLines;
			marginX = 10;
			marginY = 1;
			currentFunction = null;
			currentCodeElement = null;
			currentLineIndex = -1;
			longestLine = -1;
            // Runs before CalculateDocSize because the document height is computed from
            // nVisibleLines, which this call sets.
            calculateVisLines();
			// CalculateDocSize measures with theControl, so before SetControl it leaves the size
			// for the next call.
			CalculateDocSize();
            if (theControl != null)
            {
                theControl.XMargin = marginX;
            }
			// Reads the editor's visible range so the viewport band reflects the editor's current
			// scroll position.
			GetVisibleLinesInTextEditor();
			// if it is just double click, the InitCodeView is called. 
			// if it is following the cursor movement of doc view,
			// partial code view is refreshed, not the code view with selection.

			curSelection.iStartIndex = -1;
			// Clearing all four fields stops DrawDocument from shading a stale selection after a
			// re-init.
			curSelection.iStartLine = -1;
			curSelection.iEndIndex = -1;
			curSelection.iEndLine = -1;

			bSelecting = false;

			// A fresh format is created on every init. SetStringFormat adds tab stops only once a
			// control exists; until then the format keeps its default tabs.
			stringFormat = new StringFormat();
			SetStringFormat();
		}

		public int MarginX { get { return marginX; } }

		/// <summary>
		/// Sets 20 tab stops, each four glyph widths apart, measured with the current font. For
		/// example, a measured width of 7 pixels gives stops every 28 pixels. The four-column tab
		/// matches the tab length used by CalculateActualOffset and the 3 extra characters per tab
		/// in PageCoordinatesToColumnIndex.
		/// </summary>
		private void SetStringFormat()
		{
			if (theControl == null) return;
			Graphics graphics = theControl.CreateGraphics();
			SizeF sizeSpace = MeasureSpaceSize(graphics);
			stringFormat.FormatFlags = StringFormatFlags.NoClip;
			float[] tabstops = new float[20]; 
			float tabOffset = 0.0f;
			for(int i=0;i<tabstops.GetLength(0);i++)
			{
				tabstops[i] = sizeSpace.Width*4;
			}
			stringFormat.SetTabStops(tabOffset, tabstops);
		}

		public CMCodeElement GetCurrentFunction()
		{
			return this.currentFunction;
		}

		/// <summary>
		/// Stores the positions as given, without ordering them. A span whose start comes after its
		/// end draws no shading until GetCurrentSelectionText swaps the two ends.
		/// </summary>
		public void SetCurSelection(int startline, int startindex, int endline, int endindex)
		{
			this.curSelection.iStartLine = startline;
			this.curSelection.iStartIndex = startindex;
			this.curSelection.iEndLine = endline;
			this.curSelection.iEndIndex = endindex;
		}

		public void SetCurSelectionNull()
		{
			this.curSelection.iStartLine = -1;
			this.curSelection.iStartIndex = -1;
			this.curSelection.iEndLine = -1;
			this.curSelection.iEndIndex = -1;
		}

		/// <summary>
		/// Both ends are inclusive. Because visLineBottom is the first visible line plus the
		/// visible count, the range covers one more line than the editor reports.
		/// </summary>
		public bool IsLineInViewport(int line)
		{
			bool rVal = false;
			if (line < 0 || line >= theCodeFile.GetLineCount()) return false;
			if (line >= visLineTop && line <= visLineBottom)
			{
				rVal = true;
			}
			return rVal;
		}

		public int GetCaretLine()
		{
			return this.caretLine;
		}

		/// <summary>
		/// Repaints the strip around both the new and the old caret line. An old line of -1 is
		/// ignored by RefreshLine's range check.
		/// </summary>
		public void SetCaretLine(int oldline, int newline)
		{
			if (this.caretLine == newline) return;
			this.caretLine = newline;
			RefreshLine(newline);
			RefreshLine(oldline);
		}

		public TextSpan GetCurSelection()
		{
			return this.curSelection;
		}

		/// <summary>
		/// Asks the editor view for scroll bar 1 (the vertical bar), whose units are lines. For
		/// example, a first visible unit of 120 with 40 visible units gives a range of 120 to 160.
		/// </summary>
		public void GetVisibleLinesInTextEditor()
		{
			if (theCodeFile.vsTextView == null) return;
			int iMinUnit;
			int iMaxUnit;
			int iVisibleUnits;
			int iFirstVisibleUnit;
			theCodeFile.vsTextView.GetScrollInfo(1, out iMinUnit, out iMaxUnit, out iVisibleUnits, out iFirstVisibleUnit);
			visLineTop = iFirstVisibleUnit;
			visLineBottom = iFirstVisibleUnit + iVisibleUnits;
		}

		/// <summary>
		/// Converts the focal point's y into a document line at the left margin. The result is -1
		/// when that point falls outside the drawn rows or past the end of the line's text.
		/// </summary>
		public void setPinPosition()
		{
			if (theFocalPoint == null) return;
			int focalY = theFocalPoint.Position;
			pinPosition = new Point(marginX, marginY + focalY);
			this.pinLine = PageCoordinatesToLineIndex(pinPosition);
		}

		public int getPinLine()
		{
			return this.pinLine;
		}

		/// <summary>
		/// Scrolls so that pinLine's world position minus the recorded window offset becomes the
		/// scroll origin, which puts pinLine back at pinPosition inside the window.
		/// </summary>
		public void setScrollForPinPosition()
		{
			if (theControl == null) return;
			if (theCodeFile != null && theCodeFile.GetLineCount() > 0)
				theControl.AutoScrollPosition = LineIndexToWorldCoordinates(pinLine) - new Size(pinPosition);
		}

		/// <summary>
		/// Scrolls to the editor's top line first, then turns the band on, so the refresh paints
		/// the band in its new place.
		/// </summary>
		public void ShowViewPort()
		{
			GoToLine(this.visLineTop);
			bShowViewPort = true;
			theControl.Refresh();
		}

		/// <summary>
		/// Scrolls to the caret line and enables its SkyBlue strip. A caretLine of -1 fails
		/// GoToLine's range check, so only the flag and the refresh take effect.
		/// </summary>
		public void ShowCaretLine()
		{
			GoToLine(this.caretLine);
			bShowCaretLine = true;
			theControl.Refresh();
		}

		/// <summary>
		/// The parsed number is 1-based and shifted down by one to a line index; text that does not
		/// parse is ignored.
		/// </summary>
		public void GoToLine(string linenum)
		{
			int num = -1;
			try
			{
				num = int.Parse(linenum);
			}
			catch
			{
				return;
			}
			GoToLine(num - 1);
		}

		public void GoToLine(int linenum)
		{
			if (linenum < 0 || linenum >= theCodeFile.GetLineCount()) return;
			int focalY = (int)(theControl.Height * 0.4);
			Point posFocal = new Point(marginX, marginY + focalY);
			theControl.AutoScrollPosition = LineIndexToWorldCoordinates(linenum) - new Size(posFocal);
			theFocalPoint.Position = LineIndexToPageCoordinates(linenum).Y + lineHeight + 5;
			currentLineIndex = linenum;
			theControl.Refresh();
		}

		/// <summary>
		/// Opens the file behind a view line in Visual Studio and moves its selection there. For a
		/// collection, each CodeLine carries its own file name and original line; otherwise the
		/// view's own file and line are used. TextSelection.GotoLine is 1-based, hence the +1.
		/// </summary>
		public void GoToVsDocLine(int linenum)
		{
			EnvDTE.DTE dte = null;
			dte = (EnvDTE.DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE));
			if (dte == null) return;
			Documents docs = dte.Documents;
			string filename = "";
			if (theCodeFile.bIsCollection)
			{
				CodeLine codeLine = theCodeFile.GetDocLine(linenum);
				if (codeLine == null) return;
				filename = codeLine.origFileFullName;
			}
			else
			{
				filename = theCodeFile.GetFileInfo().FullName;
			}
			Document doc = docs.Open(filename, "auto", false);
			if (doc == null) return;
			TextSelection sel = doc.Selection as TextSelection;
			if (theCodeFile.bIsCollection)
			{
				CodeLine codeLine = theCodeFile.GetDocLine(linenum);
				sel.GotoLine(codeLine.origLineIndex + 1, true);
			}
			else
			{
				sel.GotoLine(linenum + 1, true);
			}
		}

		/// <summary>
		/// Must run before DrawDocument, GoToLine and the other methods that use theControl or
		/// theFocalPoint without a null check.
		/// </summary>
		public void SetControl(CMScrollableControl control, CMFocalPoint focalpointCtrl)
		{
			this.theControl = control;
			this.theFocalPoint = focalpointCtrl;
		}

		/// <summary>
		/// Rebuilds the font and tab stops from the current zoom unconditionally, unlike
		/// SetFontZoomValue, which skips an unchanged value.
		/// </summary>
		public void CheckFontZoomValue()
		{
			if (this.zoomFontValue <= 0) return;
			mainFont = new Font("Courier New", zoomFontValue, FontStyle.Regular);
			lineHeight = mainFont.Height;
			SetStringFormat();
		}

		public int GetFontZoomValue()
		{
			return this.zoomFontValue;
		}

		/// <summary>
		/// Ignores zero, negative and unchanged values. This changes lineHeight, but documentSize
		/// and the scroll size still reflect the old font until CalculateDocSize runs again.
		/// </summary>
		public void SetFontZoomValue(int value)
		{
			if (zoomFontValue == value || value <= 0) return;
			this.zoomFontValue = value;
			mainFont = new Font("Courier New", zoomFontValue, FontStyle.Regular);
			lineHeight = mainFont.Height;
			SetStringFormat();
		}


		/// <summary>
		/// A new code-model zoom changes which lines are hidden, so LineMaps and every line's
		/// visible index are rebuilt at once.
		/// </summary>
		public void SetElementZoomValue(int value)
		{
			if (zoomCodeModelValue == value || value <= 0) return;
			this.zoomCodeModelValue = value;
            calculateVisLines();
		}

		/// <summary>
		/// Turns a page position into a document line and records the method and code element that
		/// contain it. When the row is off the map, the line index is -1 and both elements are
		/// cleared. The focal point is then moved just below that line.
		/// </summary>
		public void setCurrentLine(Point pos)
		{
			if (theControl == null) return;
			int y = pos.Y - theControl.AutoScrollPosition.Y;
			int curLine = WorldYCoordinateToLineIndex(y);
			this.currentLineIndex = curLine;
			CodeLine codeline = theCodeFile.GetDocLine(curLine);
			if (codeline != null)
			{
				this.currentFunction = codeline.insideOfFunction;
				this.currentCodeElement = codeline.insideCodeElement;
			}
			else
			{
				this.currentFunction = null;
				this.currentCodeElement = null;
			}
			theFocalPoint.Position = LineIndexToPageCoordinates(curLine).Y + lineHeight + 5;
		}

		/// <summary>
		/// Hit-tests the file's element labels in world coordinates, using the positions
		/// DrawDocument last gave them. It returns null when no label is under the point. It
		/// returns the label itself when the pointer has just entered it, and a new label with
		/// bValid false while the pointer stays over a label already marked as hovered. Every label
		/// not under the point has bHover cleared.
		/// </summary>
		public CodeElementLabel GetHoverLabel(Point pt)
		{
			CodeElementLabel label = null;
			if (theControl == null) return label;
			Point pageCoord = new Point(pt.X - theControl.AutoScrollPosition.X, pt.Y - theControl.AutoScrollPosition.Y);
			for (int i = 0; i < theCodeFile.codeLabels.Count; i++)
			{
				CodeElementLabel codeLabel = (CodeElementLabel)theCodeFile.codeLabels[i];
				if (codeLabel.Position.X == 0 && codeLabel.Position.X == 0) continue;
				Rectangle rect = new Rectangle(codeLabel.Position, new Size(codeLabel.Width, codeLabel.Height));
				if (rect.Contains(pageCoord))
				{
					label = new CodeElementLabel();
					if (codeLabel.bHover)
					{
						label.bValid = false;
					}
					else
					{
						codeLabel.bHover = true;
						label = codeLabel;
					}
				}
				else
				{
					codeLabel.bHover = false;
				}
			}
			return label;
		}

		/// <summary>
		/// Works like GetHoverLabel over lineLabels. Labels merged into another label and labels on
		/// hidden lines are skipped, because they are not drawn on their own.
		/// </summary>
		public CodeElementLabel GetHoverLineLabel(Point pt)
		{
			CodeElementLabel label = null;
			Point pageCoord = new Point(pt.X - theControl.AutoScrollPosition.X, pt.Y - theControl.AutoScrollPosition.Y);
			for (int i = 0; i < lineLabels.Count; i++)
			{
				CodeElementLabel codeLabel = (CodeElementLabel)lineLabels[i];
				if (codeLabel.bMerged) continue;
				if (!isLineVisible(codeLabel.lineIndex)) continue;
				if (codeLabel.Position.X == 0 && codeLabel.Position.X == 0) continue;
				Rectangle rect = new Rectangle(codeLabel.Position, new Size(codeLabel.Width, codeLabel.Height));
				if (rect.Contains(pageCoord))
				{
					label = new CodeElementLabel();
					if (codeLabel.bHover)
					{
						label.bValid = false;
					}
					else
					{
						codeLabel.bHover = true;
						label = codeLabel;
					}
				}
				else
				{
					codeLabel.bHover = false;
				}
			}
			return label;
		}

		/// <summary>
		/// Records the line under the point and invalidates a band from 20 pixels above its row to
		/// 30 pixels below it, which also covers labels drawn just above the row.
		/// </summary>
		public void HighlightLine(System.Drawing.Point pos)
		{
			int offsetY = theControl.AutoScrollPosition.Y;
			int y = pos.Y;
			y -= offsetY;
			int lineIndex = WorldYCoordinateToLineIndex(y);
			this.hightLineIndex = lineIndex;
			Point pt = LineIndexToPageCoordinates(hightLineIndex);
			Rectangle rect = new Rectangle(pt.X, pt.Y - 20, theControl.ClientSize.Width, lineHeight + 50);
			theControl.Invalidate(rect);
		}

		/// <summary>
		/// Invalidates the same enlarged band as HighlightLine for one line; indexes outside the
		/// file are ignored.
		/// </summary>
		public void RefreshLine(int lineindex)
		{
			if (lineindex < 0 || lineindex >= theCodeFile.GetLineCount()) return;
			Point pt = LineIndexToPageCoordinates(lineindex);
			Rectangle rect = new Rectangle(pt.X, pt.Y - 20, theControl.ClientSize.Width, lineHeight + 50);
			theControl.Invalidate(rect);
		}

		/// <summary>
		/// Clamps both ends and swaps them if they are reversed. The band starts at the start
		/// line's row. For example, start 10 and end 5 become 5 and 10, giving a height of 5 rows
		/// plus 50 pixels.
		/// </summary>
		public void RefreshLines(int startline, int endline)
		{
			if (startline >= theCodeFile.GetLineCount() || endline < 0) return;
			if (startline < 0) startline = 0;
			if (endline > theCodeFile.GetLineCount()) endline = theCodeFile.GetLineCount();
			int temp;
			if (startline > endline)
			{
				temp = startline;
				startline = endline;
				endline = temp;
			}
			Point pt = LineIndexToPageCoordinates(startline);
			Rectangle rect = new Rectangle(pt.X, pt.Y - 20, theControl.ClientSize.Width, lineHeight * (endline - startline) + 50);
			theControl.Invalidate(rect);
		}

		/// <summary>
		/// The rectangle is computed before the index is reset, because the old line's position is
		/// needed to repaint the band where it was.
		/// </summary>
		public void RemoveLineHighlight()
		{
			if (hightLineIndex == -1) return;
			Point pt = LineIndexToPageCoordinates(hightLineIndex);
			Rectangle rect = new Rectangle(pt.X, pt.Y - 20, theControl.ClientSize.Width, lineHeight + 50);
			this.hightLineIndex = -1;
			theControl.Invalidate(rect);
		}

		public void calculateVisLines()
		{
            nVisibleLines = 0;
            LineMaps.Clear();

            int lastVisLineIndex = -1;
            for (int i = 0; i < nTotalLines; i++)
            {
                CodeLine codeline = theCodeFile.GetDocLine(i);
                if (codeline == null) continue;
                if (isLineVisible(i))
                {
                    LineMaps.Add(i);
                    codeline.visLineIndex = nVisibleLines;
                    codeline.lastVisLineIndex = nVisibleLines;
                    nVisibleLines++;
                    lastVisLineIndex = nVisibleLines;
                }
                else
                {
                    codeline.visLineIndex = -1;
                    codeline.lastVisLineIndex = lastVisLineIndex;
                }
            }
		}

		/// <summary>
		/// Sets the scroll area of the control. An empty file gets a width of 200 and height 0. The
		/// height is the rows times lineHeight, plus both margins, plus one client height; for
		/// example, 100 rows at 15 pixels with a 400-pixel client gives 1902. The width measures
		/// the cached longest line, or scans every line, visible or not, when no cache exists.
		/// </summary>
		public void CalculateDocSize()
		{
			if (theCodeFile.bEmpty)
			{
				this.documentSize = new Size(0, 0);
				if (documentSize.Width < 200) documentSize.Width = 200;
				return;
			}
			if (theControl == null) return;
			SizeF sizeSpace = theControl.CreateGraphics().MeasureString("X", mainFont);
			// CharWidth is the per-character step that DrawDocument multiplies by the horizontal
			// character offset.
			theControl.CharWidth = (int)sizeSpace.Width;
			Graphics graphics = theControl.CreateGraphics();
			documentSize.Height = nVisibleLines * lineHeight + 2 * marginY + theControl.ClientSize.Height; // only the lines ending with '\n' counts as lines.
			if (longestLine != -1)
			{
				CodeLine codeline = theCodeFile.GetDocLine(longestLine);
				documentSize.Width = (int)graphics.MeasureString(codeline.lineText, mainFont).Width + 2 * marginX;
				theControl.AutoScrollMinSize = documentSize;
				// MaxLineLength, in characters, is the upper bound EnsureVisible clamps the
				// horizontal offset to.
				theControl.MaxLineLength = theCodeFile.GetDocLineText(longestLine).Length;
				if (documentSize.Width < 200) documentSize.Width = 200;
			}
			else
			{
				int maxWidth = 0;
				for (int i = 0; i < nTotalLines; i++)
				{
					CodeLine codeline = theCodeFile.GetDocLine(i);
					int nWidth = (int)graphics.MeasureString(codeline.lineText, mainFont).Width;
					nWidth += 2 * marginX;
					if (nWidth > maxWidth)
					{
						maxWidth = nWidth;
						longestLine = i;
					}
				}
				documentSize.Width = maxWidth;
				if (documentSize.Width < 200) documentSize.Width = 200;
				theControl.AutoScrollMinSize = documentSize;
				theControl.MaxLineLength = theCodeFile.GetDocLineText(longestLine).Length;
			}
			// control(this dialog) size calculated from ScrollableControl::AutoScrollMinSize property
		}

		/// <summary>
		/// Paints only the lines that meet the clip rectangle. The graphics is translated by the
		/// vertical scroll, so everything below is drawn in world coordinates, while horizontal
		/// scrolling is applied as a character offset. Backgrounds and markers are drawn before the
		/// text so they sit beneath it. Frames, outliners and the viewport band follow, and labels
		/// are drawn last so they appear on top.
		/// </summary>
		public void DrawDocument(Graphics graphics, Rectangle ClipRectangle)
		{
            if (theControl == null) return;
			marginMarkers.Clear();

			//Adjust for horizontal offset
			int x = 0;

			//Adjust for synth origin vert. offset
			int y = theControl.AutoScrollPosition.Y;
			// After this translation, a world y such as 300 with a scroll of -250 lands at window
			// y 50.
			graphics.TranslateTransform(x, y);

			//Check first if the Clip Region is out of bound
			int iClip = ClipRectangle.Top;
			// Converts the clip top to a world y. When it is below the last row there is nothing
			// to draw.
			iClip -= y;
			if (IsClipRegionOutofBound(iClip))
			{
				return;
			}

			//Compute which lines are visible based on the 
			//current clip region & synth origin scroll position
			int iLine = WorldYCoordinateToLineIndex(iClip);
			if (iLine == -1) iLine = 0;
			iClip = ClipRectangle.Bottom;
			iClip -= y;
			// A bottom below the last row, or past the line count, is clamped to the last line.
			int iLastLine = WorldYCoordinateToLineIndex(iClip);
			if (iLastLine >= nTotalLines || iLastLine == -1)
				iLastLine = nTotalLines - 1;
			// Widening by one line on each side repaints neighbours whose frames or markers reach
			// into the clip. The upper bound is exclusive, so the increment also includes the
			// clamped last line.
			if (iLine > 0) iLine--;
			if (iLastLine < nTotalLines) iLastLine++;

			//Compute the horizontal scroll position
			int iHOffset = theControl.ClientRectangle.X - theControl.m_nOffsetChar * theControl.CharWidth;

			//Draw each line in the range of visible lines
			for (int i = iLine; i < iLastLine; i++)
			{
				//Get the left X when the caret is at the start of this line
				Point posLineStart = LineIndexToWorldCoordinates(i);
				// Y keeps the world row from LineIndexToWorldCoordinates, and only X is replaced
				// by the scrolled margin position.
				Point posStart = posLineStart;

				//Compute the right X
				int x2 = theControl.Width - marginX;

                //Offset the start point with the horizontal
                //scroll distance & the margin width
                posStart.X = iHOffset;
				posStart.X += marginX;

				CodeLine codeline = theCodeFile.GetDocLine(i);

				// A hidden line still sits at the row of the next visible line, so its bookmarks
				// and other margin markers are drawn there, but not its text.
				if (!isLineVisible(i))
				{
					DrawLineMarkers(graphics, codeline, posStart, true);
					continue;
				}
				//Store the text
				string strLineText = "";
				if (codeline != null)
				{
					strLineText = codeline.lineText;
				}

                // Draw the dim boxes for the methods
               	if (codeline.insideOfFunction != null)
                {
                    // Methods other than the current one get a translucent zone colour. The
                    // opacity is 64 + 16 × the font zoom, capped at 128: zoom 1 gives 80, and zoom
                    // 4 or more gives 128.
                    if (currentFunction == null || i < currentFunction.textSpan.iStartLine || i > currentFunction.textSpan.iEndLine)
					{
						int red = zoneColors[codeline.ZoneColorIndex, 0];
						int green = zoneColors[codeline.ZoneColorIndex, 1];
						int blue = zoneColors[codeline.ZoneColorIndex, 2];
						int opacity = 64 + zoomFontValue * 16;
						if (opacity > 128) opacity = 128;

						Color col = Color.FromArgb(opacity, red, green, blue);
						RectangleF rect = new RectangleF(posStart, new Size(x2, lineHeight));
						using (SolidBrush brush = new SolidBrush(col))
							graphics.FillRectangle(brush, rect);
					}
			
                }
                // Marks lines inside the current method; the flag later selects the dark red frame
                // pen.
                bool bCurZone = false;
                if (currentFunction != null && i >= currentFunction.textSpan.iStartLine && i <= currentFunction.textSpan.iEndLine)
                {
                    // fill background with shading
                    bCurZone = true;
                    int red = zoneColors[codeline.ZoneColorIndex, 0];
                    int green = zoneColors[codeline.ZoneColorIndex, 1];
                    int blue = zoneColors[codeline.ZoneColorIndex, 2];
                    int opacity = 64 + zoomFontValue * 16;
                    if (opacity > 128) opacity = 128;

                    Color col = Color.FromArgb(opacity, red, green, blue);
                    Rectangle rect = new Rectangle(posStart, new Size(x2, lineHeight));
                    using (SolidBrush brush = new SolidBrush(col))
                        graphics.FillRectangle(brush, rect);
                }

				// draw the caret line
				if (i == caretLine && bShowCaretLine)
				{
					// The caret strip spans the whole client width and is drawn over the zone
					// shading.
					Rectangle rect = new Rectangle(posStart, new Size(theControl.ClientSize.Width, lineHeight));
					graphics.FillRectangle(caretLineBrush, rect);
				}

				// Fills only behind the trimmed text of a block's first line, so leading
				// indentation stays unfilled. The fill is white at font zoom 1 and beige at larger
				// zooms.
				bool bBlockStart = theCodeFile.IsBlockFirstLine(i);
				if (bBlockStart == true)
				{
					RectangleF rectText = MeasureLineTextRect(graphics, strLineText, stringFormat);
					rectText.Offset(posStart);
					rectText.Offset(TextOffsetX, 0);
					if (zoomFontValue < 2)
						graphics.FillRectangle(blockFirstLineBrush, rectText);
					else
						graphics.FillRectangle(blockFirstLineBrush2, rectText);
				}

				// Draws markers before the text so that brace, selection and search backgrounds
				// lie beneath the glyphs.
				DrawLineMarkers(graphics, codeline, posStart, false);

				if (i == currentLineIndex)
				{
					DrawMarkerOnMargin(graphics, x, posStart.Y + lineHeight / 2, CMMarkerType.CMMARKER_CURRENTLINE);
				}

				// The test needs iStartLine <= iEndLine; lines in between are shaded across their
				// full text.
				if (i >= curSelection.iStartLine && i <= curSelection.iEndLine)
				{
					RectangleF selTextRect = MeasureSelTextRect(graphics, i, stringFormat);
					selTextRect.Offset(posStart);
					selTextRect.Offset(TextOffsetX, 0);
					graphics.FillRectangle(new SolidBrush(Color.LightGray), selTextRect);
				}


				// The highlighted line is drawn in red; every other line uses the black main
				// brush.
				Brush txtBrush = mainBrush;
				if (hightLineIndex == i)
				{
					txtBrush = highlightBrush;
				}
				// Uses the shared tab-stop format, so the text matches the rectangles computed by
				// the measuring helpers.
				graphics.DrawString(strLineText, this.mainFont, txtBrush, posStart.X + TextOffsetX, posStart.Y, stringFormat);
				// Draws the vertical level bars of the enclosing code elements over the text.
				DrawOutLiners(graphics, posStart, i);

				//Finally, draw a border around the current active method
				if (codeline.insideOfFunction != null)
				{
					// Frames every line of a method: a top edge on its first line, a bottom edge
					// on its last, and both sides on every line. The checks are exclusive, so a
					// one-line method gets only the top edge.
					Pen pen = null;
					if (!bCurZone) pen = funcFramePen;
					else pen = curFuncFramePen;
					if (codeline.insideOfFunction.textSpan.iStartLine == i)
					{
						Point p3 = new Point(posStart.X + x2, posStart.Y);
						graphics.DrawLine(pen, posStart, p3);
					}
					else if (codeline.insideOfFunction.textSpan.iEndLine == i)
					{
						Point p3 = new Point(posStart.X, posStart.Y + lineHeight);
						Point p4 = new Point(posStart.X + x2, posStart.Y + lineHeight);
						graphics.DrawLine(pen, p3, p4);
					}
					graphics.DrawLine(pen, posStart, new Point(posStart.X, posStart.Y + lineHeight));
					graphics.DrawLine(pen, new Point(posStart.X + x2, posStart.Y), new Point(posStart.X + x2, posStart.Y + lineHeight));
				}

				// Draw the explorer viewport bar
				if (i >= visLineTop && i <= visLineBottom && bShowViewPort)
				{
					// The band is SkyBlue at alpha 46. Its top row gets a top edge, its bottom row
					// a bottom edge, and only the rows in between get side edges.
					Rectangle memoLines = new Rectangle(posStart, new Size(x2, lineHeight));
					graphics.FillRectangle(new SolidBrush(Color.FromArgb(46, Color.SkyBlue)), memoLines);
					if (visLineTop == i)
					{
						Point p3 = new Point(posStart.X + x2, posStart.Y);
						graphics.DrawLine(viewPortPen, posStart, p3);
					}
					else if (visLineBottom == i)
					{
						Point p3 = new Point(posStart.X, posStart.Y + lineHeight);
						Point p4 = new Point(posStart.X + x2, posStart.Y + lineHeight);
						graphics.DrawLine(viewPortPen, p3, p4);
					}
					else
					{
						graphics.DrawLine(viewPortPen, posStart, new Point(posStart.X, posStart.Y + lineHeight));
						graphics.DrawLine(viewPortPen, new Point(posStart.X + x2, posStart.Y), new Point(posStart.X + x2, posStart.Y + lineHeight));
					}
				}
			} //for i iLine

			// Line labels are positioned and drawn after all line content so that they overlay it.
			DrawLineLabels(graphics, ClipRectangle);

			// Each element label is anchored at its start line and placed so its right edge sits
			// 18 pixels left of x = 200, measured from the scrolled origin; a 60-pixel-wide label
			// therefore starts at offset 122. A label is drawn only when its top or bottom edge
			// falls inside the clip in world coordinates.
			for (int i = 0; i < theCodeFile.codeLabels.Count; i++)
			{
				CodeElementLabel codeLabel = (CodeElementLabel)theCodeFile.codeLabels[i];
				codeLabel.SetControl(theControl);
				Point posStart = LineIndexToWorldCoordinates(codeLabel.textSpan.iStartLine);

				int labelY = posStart.Y - 1;
				int labelYEnd = labelY + codeLabel.Height;
				int clipRegionTop = ClipRectangle.Top - y;
				int clipRegionBottom = ClipRectangle.Bottom - y;
				if ( (labelY >= clipRegionTop && labelY <= clipRegionBottom) || (labelYEnd >= clipRegionTop && labelYEnd <= clipRegionBottom) )
				{
					codeLabel.Position = new Point(iHOffset + 200 - codeLabel.Width - 18, labelY);
					codeLabel.Draw(graphics);
				}
			}
		} //DrawDocument Method

        /// <summary>
        /// Walks from an element up through its Parent chain and draws one vertical bar per level,
        /// stopping at null or at level 0. A level's bar is indented by (level-1) × 3 × font zoom;
        /// for example, level 2 at zoom 2 gives 6 pixels. Methods, properties and elements whose
        /// end line is at most 3 lines after the start draw nothing, but the walk still continues
        /// to their parent.
        /// </summary>
        private void DoDrawOutLiners(Graphics graphics, Point point0, int index, CMCodeElement elm)
        {
            if (elm == null) return;
            if (elm.codeModelLevel < 1) return;
            // Red falls and blue rises by 40 per level, clamped to 0..255. Level 1 gives
            // (215,255,104); level 7 gives red -25, clamped to 0, and blue 344, clamped to 255.
            int red = 255 - 40 * elm.codeModelLevel;
            int green = 255;
            int blue = 64 + 40 * elm.codeModelLevel;
            if (red > 255) red = 255;
            if (red < 0) red = 0;
            if (green > 255) green = 255;
            if (green < 0) green = 0;
            if (blue > 255) blue = 255;
            if (blue < 0) blue = 0;

            Color col = Color.FromArgb(255, 255, 255);
            // The current code element is drawn in orange. Namespaces and classes are then
            // overridden with dotted light coral.
            if (elm == currentCodeElement)
            {
                col = Color.FromArgb(255, 192, 128);
            }
            else
            {
                col = Color.FromArgb(225, red, green, blue);
            }
            Pen pen = new Pen(col);
            if (elm.Type == CMElementType.cmCMElementNamespace)
            {
                pen.Color = Color.LightCoral;
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            }
            else if (elm.Type == CMElementType.cmCMElementClass)
            {
                pen.Color = Color.LightCoral;
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            }

            if (elm.Type != CMElementType.cmCMElementFunction && elm.Type != CMElementType.cmCMElementProperty
                && elm.textSpan.iEndLine - elm.textSpan.iStartLine > 3)
            {
                int abPos = (elm.codeModelLevel - 1) * (3 * zoomFontValue);
                // Short horizontal ticks of 3 pixels close the bar at the element's first and last
                // lines.
                if (index == elm.textSpan.iStartLine)
                {
                    Point pstart = new Point(point0.X + abPos, point0.Y);
                    Point pend = new Point(point0.X + abPos + 3, point0.Y);
                    graphics.DrawLine(pen, pstart, pend);
                }

                if (index == elm.textSpan.iEndLine)
                {
                    Point pstart = new Point(point0.X + abPos, point0.Y + lineHeight);
                    Point pend = new Point(point0.X + abPos + 3, point0.Y + lineHeight);
                    graphics.DrawLine(pen, pstart, pend);
                }
                Point pstart1 = new Point(point0.X + abPos, point0.Y);
                Point pend1 = new Point(point0.X + abPos, point0.Y + lineHeight);
                graphics.DrawLine(pen, pstart1, pend1);
            }
            // The pen is disposed before the recursive call, since each level creates its own pen.
            pen.Dispose();

            DoDrawOutLiners(graphics, point0, index, elm.Parent);
        }
        /// <summary>
        /// Starts the outliner walk at the innermost code element that contains the line.
        /// </summary>
        private void DrawOutLiners(Graphics graphics, Point point0, int index)
        {
            CodeLine codeline = theCodeFile.GetDocLine(index);
            if (codeline == null) return;

           DoDrawOutLiners(graphics, point0, index, codeline.insideCodeElement);
        }
        /// <summary>
        /// Positions each line label just above its line, indented by 30 + 15 × the element level,
        /// and stacks labels in list order. When a label would cover the previous one by a third or
        /// less of its height, it is shifted down below it. When the overlap is larger, it is
        /// merged into the nearest earlier unmerged label, whose description gathers all the names
        /// separated by blank lines and which is redrawn. Labels of elements whose end line is at
        /// most 3 lines after the start are neither positioned nor drawn.
        /// </summary>
        private void DrawLineLabels(Graphics graphics, Rectangle ClipRectangle)
		{
			// Let's set the line label info
			if (!bShowLineLabel) return;
			// The merge lists and marks are rebuilt on each paint, so they are emptied before the
			// pass.
			for ( int i = 0; i < lineLabels.Count; i++)
			{
                CodeElementLabel codeLabel = (CodeElementLabel)lineLabels[i];
                if (codeLabel != null)
                {
				    codeLabel.mergedLabels.Clear();
				    codeLabel.bMerged = false;
                }
			}
			int nPrevY = 0;
			for (int index = 0; index < lineLabels.Count; index++)
			{
				CodeElementLabel codeLabel = (CodeElementLabel)lineLabels[index];
				codeLabel.SetControl(theControl);
                if (codeLabel.lineIndex < 0 || codeLabel.lineIndex >= theCodeFile.GetLineCount()) continue;
                if (!isLineVisible(codeLabel.lineIndex)) continue;

                Point posStart = LineIndexToWorldCoordinates(codeLabel.lineIndex);
				int labelY = posStart.Y;
				// A label spans from labelYEnd up to labelY, so it sits directly above the row's
				// top edge.
				int labelYEnd = labelY - codeLabel.Height;

				int offset = 0;
				// Worked example with a height of 30 (a third is 10) and the previous bottom at
				// 100. A label at labelY 110 starts at 80, which is below 91, so it overlaps; 100
				// < 120, so it is shifted by 21 to start at 101. At labelY 85 it starts at 55, and
				// since 100 is not below 95, it is merged.
				if (nPrevY > 0 && labelYEnd < nPrevY - codeLabel.Height / 3 + 1)
				{
					// multi line
					bool bPrint = true;
					if (nPrevY < labelY + codeLabel.Height / 3)
					{
						offset = nPrevY - labelYEnd + 1;
						bPrint = false;
					}
					else
					{
						offset = 0;
					}
					if (bPrint)
					{
						// find the first labelEle
						CodeElementLabel labelMulti = null;
						// Searches backwards for the nearest label that has not itself been merged
						// away; that label receives the merge.
						int idx = index - 1;
						while (idx >= 0)
						{
							CodeElementLabel temp = (CodeElementLabel)lineLabels[idx];
							if (temp == null) break;
							if (temp.bMerged == false)
							{
								labelMulti = temp;
								break;
							}
							idx--;
						}
						if (labelMulti == null) continue;
						labelMulti.bMultiLine = true;
						if (!labelMulti.mergedLabels.Contains(codeLabel))
							labelMulti.mergedLabels.Add(codeLabel);
						string strDesc = labelMulti.fullName;
						for (int i = 0; i < labelMulti.mergedLabels.Count; i++)
						{
							if (strDesc.Length > 0)
								strDesc = strDesc.Insert(strDesc.Length, "\n\n");
							strDesc = strDesc.Insert(strDesc.Length, ((CodeElementLabel)labelMulti.mergedLabels[i]).fullName);
						}
						labelMulti.description = strDesc;
						labelMulti.Draw(graphics);
						codeLabel.bMerged = true;
						continue;
					}
				}

                CodeLine codeline = theCodeFile.GetDocLine(codeLabel.lineIndex);
                if (codeline == null) continue;
                if (codeline.insideCodeElement == null) continue;
                // Deeper elements are indented further; for example, level 2 places the label at
                // marginX + 60.
                int posX = 30 + codeline.insideCodeElement.codeModelLevel * 15;

                if (codeline.insideCodeElement.textSpan.iEndLine - codeline.insideCodeElement.textSpan.iStartLine <= 3)
                {
                }
                else
                {
                    codeLabel.Position = new Point(marginX + posX, labelYEnd + offset);
                    codeLabel.codeModelLevel = codeline.insideCodeElement.codeModelLevel;
                    codeLabel.baseLevel = codeline.insideOfFunction == null ? 0 : codeline.insideOfFunction.codeModelLevel;
                    codeLabel.Draw(graphics);
                    // Records this label's bottom edge so the next label can test whether it
                    // overlaps.
                    nPrevY = labelYEnd + offset + codeLabel.Height;
                }
            }
        }

		/// <summary>
		/// Applies every marker on a line. Bookmarks and breakpoints draw only a margin glyph.
		/// Braces fill a background behind their characters. Selections and search hits draw a
		/// margin arrow plus a text background when their flag is on. With marginOnly set, as for
		/// hidden lines, every text background is skipped.
		/// </summary>
		private void DrawLineMarkers(Graphics graphics, CodeLine codeline, Point point0, bool marginOnly)
		{
			int x = 0;
			string strLineText = codeline.lineText;
			for (int i = 0; i < codeline.codeMarkers.Count; i++)
			{
				CodeMarker codeMarker = (CodeMarker)codeline.codeMarkers[i];
				switch (codeMarker.markType)
				{
					case CMMarkerType.CMMARKER_BOOKMARK:
						DrawMarkerOnMargin(graphics, x, point0.Y + lineHeight / 2, CMMarkerType.CMMARKER_BOOKMARK);
						break;
					case CMMarkerType.CMMARKER_BREAKPOINT:
						DrawMarkerOnMargin(graphics, x, point0.Y + lineHeight / 2, CMMarkerType.CMMARKER_BREAKPOINT);
						break;
					case CMMarkerType.CMMARKER_OPENBREACE:
					case CMMarkerType.CMMARKER_CLOSEBRACE:
						// Inside the switch, continue moves straight on to the next marker in the
						// for loop.
						if (marginOnly) continue;
						RectangleF rect = MeasureMarkerTextRect(graphics, strLineText, codeMarker.textSpan, stringFormat);
						rect.Offset(point0);
						rect.Offset(TextOffsetX, 0);
						graphics.FillRectangle(braceBGBrush, rect);
						break;
					case CMMarkerType.CMMARKER_CURRSELECTION_DEF:
					case CMMarkerType.CMMARKER_CURRSELECTION:
						DrawMarkerOnMargin(graphics, x, point0.Y + lineHeight / 2, CMMarkerType.CMMARKER_CURRSELECTION);
						if (marginOnly || bShowCurSelMarkers == false) break;
						RectangleF selRect = MeasureMarkerTextRect(graphics, strLineText, codeMarker.textSpan, stringFormat);
						selRect.Offset(point0);
						selRect.Offset(TextOffsetX, 0);
						graphics.FillRectangle(currSelBGBrush, selRect);
						break;
					case CMMarkerType.CMMARKER_SEARCHRESULT:
						DrawMarkerOnMargin(graphics, x, point0.Y + lineHeight / 2, CMMarkerType.CMMARKER_SEARCHRESULT);
						if (marginOnly == false && bShowSearchMarkers)
						{
							RectangleF searchRect = MeasureMarkerTextRect(graphics, strLineText, codeMarker.textSpan, stringFormat);
							searchRect.Offset(point0);
							searchRect.Offset(TextOffsetX, 0);
							graphics.FillRectangle(searchBGBrush, searchRect);
						}
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Measures the bounds of the glyph "X" through a character range. These bounds are tighter
		/// than MeasureString's padded box, so the tab stops built from them follow actual glyph
		/// widths.
		/// </summary>
		private SizeF MeasureSpaceSize(Graphics graphics)
		{
			Region[] stringRegions = new Region[1];
			CharacterRange[] characterRanges = new CharacterRange[1];
			StringFormat strFormat = new StringFormat();
			strFormat.FormatFlags = StringFormatFlags.NoClip;
			SizeF sizeX = graphics.MeasureString("X", mainFont);

			RectangleF layoutRect = new RectangleF(0, 0, sizeX.Width, sizeX.Height);
			characterRanges[0] = new CharacterRange(0, 1);
			strFormat.SetMeasurableCharacterRanges(characterRanges);
			stringRegions = graphics.MeasureCharacterRanges("X", mainFont, layoutRect, strFormat);

			Region textRegion = stringRegions[0];
			RectangleF textRect = textRegion.GetBounds(graphics);
			SizeF size = new SizeF(textRect.Width, textRect.Height);
			return size;
		}

		/// <summary>
		/// Measures the middle character of "ABC" with the shared format, which gives the step of
		/// one monospaced character without the end padding. A graphics object is created and
		/// disposed on every call.
		/// </summary>
		private float MeasureCharWidthA()
		{
			Graphics graphics = theControl.CreateGraphics();
			RectangleF textRect = new RectangleF(0.0f, 0.0f, 0.0f, 0.0f);

			CharacterRange[] characterRanges = new CharacterRange[1];
			characterRanges[0] = new CharacterRange(1, 1);
			StringFormat strFormat = (StringFormat)this.stringFormat.Clone();

			SizeF sizeText = graphics.MeasureString("ABC", mainFont);
			RectangleF layoutRect = new RectangleF(0, 0, sizeText.Width, sizeText.Height);

			strFormat.SetMeasurableCharacterRanges(characterRanges);
			Region[] stringRegions = graphics.MeasureCharacterRanges("ABC", mainFont, layoutRect, strFormat);
			textRect = stringRegions[0].GetBounds(graphics);
			graphics.Dispose();
			return textRect.Width;
		}

		/// <summary>
		/// Returns the bounds of the line's text without its leading and trailing whitespace,
		/// measured inside the full line so that indentation shifts it right. For example, "    int
		/// x;" measures the range (4, 6). An empty line yields an empty rectangle.
		/// </summary>
		private RectangleF MeasureLineTextRect(Graphics graphics, string text, StringFormat strFormat)
		{
			RectangleF textRect = new RectangleF(0.0f, 0.0f, 0.0f, 0.0f);
			if (text.Length == 0) return textRect;
			string trimmedText = text.Trim();
			int pos = text.IndexOf(trimmedText);

			CharacterRange[] characterRanges = new CharacterRange[1];
			characterRanges[0] = new CharacterRange(pos, trimmedText.Length);
			StringFormat strFormatClone = (StringFormat)strFormat.Clone();
			SizeF size = graphics.MeasureString(text, mainFont);
			RectangleF layoutRect = new RectangleF(0, 0, size.Width, size.Height);
			strFormatClone.SetMeasurableCharacterRanges(characterRanges);
			Region[] stringRegions = graphics.MeasureCharacterRanges(text, mainFont, layoutRect, strFormatClone);
			textRect = stringRegions[0].GetBounds(graphics);
			return textRect;
		}

		/// <summary>
		/// The span's end index is inclusive; for example, start 5 and end 7 measure the range (5,
		/// 3).
		/// </summary>
		private RectangleF MeasureMarkerTextRect(Graphics graphics, string text, TextSpan textspan, StringFormat strFormat)
		{
			RectangleF textRect = new RectangleF(0.0f, 0.0f, 0.0f, 0.0f);

			CharacterRange[] characterRanges = new CharacterRange[1];
			characterRanges[0] = new CharacterRange(textspan.iStartIndex, textspan.iEndIndex - textspan.iStartIndex + 1);
			StringFormat strFormatClone = (StringFormat)strFormat.Clone();
			SizeF size = graphics.MeasureString(text, mainFont);
			RectangleF layoutRect = new RectangleF(0, 0, size.Width, size.Height);
			strFormatClone.SetMeasurableCharacterRanges(characterRanges);
			Region[] stringRegions = graphics.MeasureCharacterRanges(text, mainFont, layoutRect, strFormatClone);
			textRect = stringRegions[0].GetBounds(graphics);
			return textRect;
		}

		/// <summary>
		/// Picks the part of a line covered by the selection. On the first line it runs from the
		/// start index to the end of the text; on the last line from 0 through the end index; on a
		/// single-line selection from start through end; on lines in between it covers the whole
		/// text. For example, a selection from (3,2) to (5,4) gives (2, len-2), then the full line,
		/// then (0, 5).
		/// </summary>
		private RectangleF MeasureSelTextRect(Graphics graphics, int linenum, StringFormat strFormat)
		{
			RectangleF textRect = new RectangleF(0.0f, 0.0f, 0.0f, 0.0f);

			string text = theCodeFile.GetDocLineText(linenum);
			CharacterRange[] characterRanges = new CharacterRange[1];
			if (linenum == curSelection.iStartLine && linenum != curSelection.iEndLine)
			{
				characterRanges[0] = new CharacterRange(curSelection.iStartIndex, text.Length - curSelection.iStartIndex);
			}
			else if (linenum == curSelection.iEndLine && linenum != curSelection.iStartLine)
			{
				characterRanges[0] = new CharacterRange(0, curSelection.iEndIndex + 1);
			}
			else if (linenum == curSelection.iEndLine && linenum == curSelection.iStartLine)
			{
				characterRanges[0] = new CharacterRange(curSelection.iStartIndex, curSelection.iEndIndex - curSelection.iStartIndex + 1);
			}
			else
			{
				characterRanges[0] = new CharacterRange(0, text.Length);
			}


			StringFormat strFormatClone = (StringFormat)strFormat.Clone();
			SizeF size = graphics.MeasureString(text, mainFont);
			RectangleF layoutRect = new RectangleF(0, 0, size.Width, size.Height);
			// An empty line or zero-length range skips measuring and yields an empty rectangle, as
			// does any exception thrown by the measurement.
			if (text.Length > 0 && characterRanges[0].Length > 0)
			{
				strFormatClone.SetMeasurableCharacterRanges(characterRanges);
				try
				{
					Region[] stringRegions = graphics.MeasureCharacterRanges(text, mainFont, layoutRect, strFormatClone);
					textRect = stringRegions[0].GetBounds(graphics);
				}
				catch (Exception)
				{
					textRect = new RectangleF(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}
			return textRect;
		}

		private bool isLineVisible(int index)
		{
			bool bvisible = true;
            CodeLine codeline = theCodeFile.GetDocLine(index);
			if (codeline == null) return false;
			if (this.zoomCodeModelValue == 10) return true;
			if (codeline.codeModelLevel >= zoomCodeModelValue) bvisible = false;
            if (zoomCodeModelValue <= 1 && codeline.insideOfFunction == null) bvisible = false;
			CMCodeElement parent = codeline.startLineOf;
			if (parent != null && parent.IsContextual() && parent.codeModelLevel == zoomCodeModelValue) 
                bvisible = true;
            if (codeline.insideOfFunction != null)
            {
                if (index == codeline.insideOfFunction.textSpan.iStartLine
                    || index == codeline.insideOfFunction.textSpan.iStartLine + 1
                    || index == codeline.insideOfFunction.textSpan.iStartLine + 2
                    || index == codeline.insideOfFunction.textSpan.iStartLine + 3
                    || index == codeline.insideOfFunction.textSpan.iEndLine
                    )
                    bvisible = true;
            }
            return bvisible;
		}

		//----------------------
		// Converts a line index to a logical point in world coordinates.
		private Point LineIndexToWorldCoordinates(int index)
		{
			// A hidden line reports the row of the next visible line. For example, row 4 with a
			// line height of 15 and marginY 1 gives y 61. Indexes outside the file give (-1,-1).
			if (index < 0 || index >= theCodeFile.GetLineCount()) return new Point(-1, -1);
			int nVisIndex = theCodeFile.GetDocLine(index).visLineIndex;
			if (nVisIndex == -1) nVisIndex = theCodeFile.GetDocLine(index).lastVisLineIndex;
			Point point = new Point(marginX, lineHeight * nVisIndex + marginY);
			return point;
		}

		/// <summary>
		/// True when y lies at or beyond the row after the last mapped row, meaning there are no
		/// visible lines there.
		/// </summary>
		private bool IsClipRegionOutofBound(int y)
		{
			bool bRet = false;
			int yIndex = (y - marginY) / lineHeight;
			if (yIndex >= LineMaps.Count)
			{
				bRet = true;
			}
			return bRet;
		}

		// Converts a world point to a line index, using the y-coordinate.
		// Returns -1 when the coordinate lies outside the visible lines.
		// Uses fast lookup method, which requires that all lines have the
		// same height//
		private int WorldYCoordinateToLineIndex(int y)
		{
			if (y < marginY) return -1;
			// For example, y 61 with marginY 1 and a line height of 15 gives row 4, which is then
			// looked up in LineMaps.
			int yIndex = (y - marginY) / lineHeight;
			if (yIndex < 0 || yIndex >= LineMaps.Count)
			{
				return -1;
			}
			int nIndex = (int)LineMaps[yIndex];
			return nIndex;
		}

		/// <summary>
		/// Like WorldYCoordinateToLineIndex, but it also returns -1 for points left of the margin,
		/// for an empty file, and for points past the rendered width of the line's text.
		/// </summary>
		private int WorldCoordinatesToLineIndex(Point position)
		{
			if (theCodeFile.bEmpty) return -1;
			if (position.Y < marginY || position.X < marginX) return -1;
			int yIndex = (position.Y - marginY) / lineHeight;
			if (yIndex < 0 || yIndex >= LineMaps.Count)
			{
				return -1;
			}
			int nIndex = (int)LineMaps[yIndex];
			CodeLine codeline = theCodeFile.GetDocLine(nIndex);
			if (codeline == null) return -1;
			using (Graphics graphics = theControl.CreateGraphics())
				if (position.X > marginX + graphics.MeasureString(codeline.lineText, mainFont).Width) return -1;
			return nIndex;
		}

		/// <summary>
		/// AutoScrollPosition is negative when scrolled, so adding it turns world coordinates into
		/// window coordinates; for example, world y 300 with a scroll of -250 gives 50.
		/// </summary>
		public Point LineIndexToPageCoordinates(int index)
		{
			return (LineIndexToWorldCoordinates(index)
				+ new Size(theControl.AutoScrollPosition));
		}
		public int PageCoordinatesToLineIndex(Point position)
		{
			if (theControl == null) return -1;
			return (WorldCoordinatesToLineIndex(position
				- new Size(theControl.AutoScrollPosition)));
		}

		/// <summary>
		/// Ignores X, so points past the end of the text or in the margin still resolve to a line.
		/// </summary>
		public int PageCorrdToApproxLineIndex(Point position)
		{
			if (theControl == null) return -1;
			return (WorldYCoordinateToLineIndex(position.Y - theControl.AutoScrollPosition.Y));
		}

		public int PageYCoordinateToLineIndex(int y)
		{
			if (theControl == null) return -1;
			return (WorldYCoordinateToLineIndex(y - theControl.AutoScrollPosition.Y));
		}

		/// <summary>
		/// Turns a window point into a character index in its line. It divides the x distance by
		/// one character width and adds the horizontal scroll, then removes 3 columns for every tab
		/// before that position. For example, in "\tab" a raw offset of 5 passes the tab at 0,
		/// giving 2, which is 'b'. The result is clamped to the range from 0 to length-1.
		/// </summary>
		public int PageCoordinatesToColumnIndex(Point position)
		{
			if (theControl == null) return -1;
			int	index = PageCoordinatesToLineIndex(position);
			if (index == -1)	return -1;
			float charWidth = MeasureCharWidthA();
			int offset = (int)((position.X - marginX) / charWidth) + theControl.GetHScrollPos();
			string text = theCodeFile.GetDocLineText(index);
			int start = 0;
			int extraChars = 0;
			while (true)
			{
				int tabpos = text.IndexOf('\t', start);
				if ((tabpos == -1) || (tabpos + extraChars > offset))
					break;
				extraChars += 3;
				start = tabpos + 1;
			}
			offset -= extraChars;
			if (offset >= text.Length) offset = text.Length - 1;
			if (offset < 0) offset = 0;
			return offset;
		}

		/// <summary>
		/// Draws a small glyph at x = 3 centred on pos: a filled triangle for bookmarks (blue) and
		/// breakpoints (red), line arrows for selection and search hits when their flags are on,
		/// and a light blue triangle for the current line.
		/// </summary>
		private void DrawMarkerOnMargin(Graphics g, int scrollx, int pos, CMMarkerType type)
		{
			int x = 3;
			int y = pos;

			if (type == CMMarkerType.CMMARKER_BOOKMARK || type == CMMarkerType.CMMARKER_BREAKPOINT)
			{
				Pen pen = null;
				Brush brush = null;
				if (type == CMMarkerType.CMMARKER_BOOKMARK)
				{
					pen = new Pen(Color.Blue);
					brush = new SolidBrush(Color.Blue);
				}
				else if (type == CMMarkerType.CMMARKER_BREAKPOINT)
				{
					pen = new Pen(Color.Red);
					brush = new SolidBrush(Color.Red);
				}

				System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
				path.AddLine(x, y - 5, x, y + 5);
				path.AddLine(x, y - 5, x + 5, y);
				path.AddLine(x, y + 5, x + 5, y);
				g.DrawPath(pen, path);
				g.FillPath(brush, path);
			}
			else if (type == CMMarkerType.CMMARKER_CURRSELECTION || type == CMMarkerType.CMMARKER_CURRSELECTION_DEF)
			{
				if (bShowCurSelMarkers)
				{
					g.DrawLine(new Pen(currSelBGBrush), x, y - 4, x, y + 4);
					g.DrawLine(new Pen(currSelBGBrush), x + 1, y - 2, x + 1, y + 2);
					g.DrawLine(new Pen(currSelBGBrush), x + 2, y - 1, x + 2, y + 1);
					g.DrawLine(new Pen(currSelBGBrush), x, y, x + 5, y);
				}
			}
			else if (type == CMMarkerType.CMMARKER_SEARCHRESULT)
			{
				if (bShowSearchMarkers)
				{
					g.DrawLine(new Pen(searchBGBrush), x, y - 4, x, y + 4);
					g.DrawLine(new Pen(searchBGBrush), x + 1, y - 2, x + 1, y + 2);
					g.DrawLine(new Pen(searchBGBrush), x + 2, y - 1, x + 2, y + 1);
					g.DrawLine(new Pen(searchBGBrush), x, y, x + 5, y);
				}
			}
			else if (type == CMMarkerType.CMMARKER_CURRENTLINE)
			{
				Point[] points = new Point[3];
				points[0] = new Point(x - 2, y - 3);
				points[1] = new Point(x - 2, y + 3);
				points[2] = new Point(x + 5, y);
				g.FillPolygon(currLineBGBrush, points);
			}
		}

		public string GetCurrentSelectionText()
		{
			string sSelText = "";
			if (curSelection.iStartLine == -1 && curSelection.iEndLine == -1) return sSelText;
			if (curSelection.iStartLine > curSelection.iEndLine)
			{
				int iTemp = curSelection.iStartLine;
				curSelection.iStartLine = curSelection.iEndLine;
				curSelection.iEndLine = iTemp;
				iTemp = curSelection.iStartIndex;
				curSelection.iStartIndex = curSelection.iEndIndex;
				curSelection.iEndIndex = iTemp;
			}

			if (curSelection.iEndLine == curSelection.iStartLine)
			{
				string t1 = theCodeFile.GetDocLineText(curSelection.iStartLine);
				sSelText = t1.Substring(curSelection.iStartIndex, curSelection.iEndIndex - curSelection.iStartIndex + 1);
				sSelText += "\r\n";
			}
			else
			{
				string t1 = theCodeFile.GetDocLineText(curSelection.iStartLine);
				string t2 = "";
				string t3 = "";
				if (t1.Length > 0)
				{
					t2 = t1.Substring(curSelection.iStartIndex, (t1.Length - curSelection.iStartIndex));
				}
				t1 = theCodeFile.GetDocLineText(curSelection.iEndLine);
				if (t1.Length > 0)
				{
					t3 = t1.Substring(0, curSelection.iEndIndex + 1);
				}
				sSelText = t2 + "\r\n";
				for (int i = curSelection.iStartLine + 1; i <= (curSelection.iEndLine - 1); i++)
				{
					sSelText = sSelText + theCodeFile.GetDocLineText(i) + "\r\n";
				}
				sSelText = sSelText + t3 + "\r\n";
			}
			return sSelText;
		}

		public bool SelectWord(int line, int col)
		{
			return true;
		}

		/// <summary>
		/// Returns the document line under a point in the margin, using the same row lookup as the
		/// drawing code, or -1. It also returns -1 when the file has no editor text buffer and is
		/// not a collection.
		/// </summary>
		public int GetHoverOnMargin(System.Drawing.Point pos)
		{
            if (theCodeFile.bEmpty) return -1;
            if (pos.X < 0 || pos.X > marginX) return -1; // click out of margin bound
            Point pageCoord = pos - new Size(theControl.AutoScrollPosition);
            if (pageCoord.Y < marginY) return -1; // click out of text field
            int yIndex = (pageCoord.Y - marginY) / lineHeight;
            if (yIndex < 0 || yIndex >= LineMaps.Count)
            {
                return -1; // off limits
            }
            int nIndex = (int)LineMaps[yIndex];
            if (nIndex < 0 || nIndex >= theCodeFile.GetLineCount()) return -1; // out of text field
            if ((theCodeFile.vsTextLines == null) && !theCodeFile.bIsCollection) return -1;
            return nIndex;
        }

		/// <summary>
		/// Toggles a line marker on the clicked margin row. The search starts at the previous line,
		/// column 0, and a found marker counts only if its span begins on this line. A found marker
		/// is invalidated; otherwise a new marker is created at column 0 of the line. It returns
		/// the line, or -1 if the point is outside the margin rows or creation fails.
		/// </summary>
		public int SetCodeMarkerAt(System.Drawing.Point pos)
		{
            if (theCodeFile.bEmpty) return -1;
			if (pos.X < 0 || pos.X > marginX) return -1; // click out of margin bound
			Point pageCoord = pos - new Size(theControl.AutoScrollPosition);
			if (pageCoord.Y < marginY) return -1; // click out of text field
			int yIndex = (pageCoord.Y - marginY) / lineHeight;
			if (yIndex < 0 || yIndex >= LineMaps.Count)
			{
				return -1; // off limits
			}
			int nIndex = (int)LineMaps[yIndex];
			if (nIndex < 0 || nIndex >= theCodeFile.GetLineCount()) return -1; // out of text field		
            if (theCodeFile.vsTextLines == null) return -1;
            int hr = 0;
            bool bFound = false;
            IVsTextLineMarker pMarker = null;
            hr = theCodeFile.vsTextLines.FindMarkerByLineIndex(LineMarkerType, nIndex - 1, 0, 0, out  pMarker);
            if ((hr == VSConstants.S_OK) && (pMarker != null))
            {
                TextSpan[] pspan = new TextSpan[1]; ;
                pMarker.GetCurrentSpan(pspan);
                if (pspan[0].iStartLine == nIndex)
                {
                    bFound = true;
                }
            }

            if (bFound)
            {
                pMarker.Invalidate();
                pMarker = null;
            }
            else
            {
				hr = theCodeFile.vsTextLines.CreateLineMarker(LineMarkerType, nIndex, 0, nIndex, 0, null, null);
				if (hr != VSConstants.S_OK) return -1;
            }
            	
			return nIndex;
		}

		/// <summary>
		/// Document line shown in the top row at the current scroll, or -1 if no row is there.
		/// </summary>
		public int GetScreenTopLine()
		{
			return PageYCoordinateToLineIndex(marginY);
		}

		/// <summary>
		/// Whole rows that fit in the client area; for example, a height of 400 with marginY 1 and
		/// a line height of 15 gives 26.
		/// </summary>
		public int GetScreenLines()
		{
			return ((theControl.ClientSize.Height - marginY) / lineHeight);
		}

		/// <summary>
		/// Scrolls so that the line's row, plus marginY, becomes the scroll origin. For example,
		/// row 10 at 15 pixels gives world y 151, and the scroll is set to 152.
		/// </summary>
		public void ScrollToLine(int lineindex)
		{
            theControl.AutoScrollPosition = LineIndexToWorldCoordinates(lineindex) + new Size(0, marginY);
        }

		/// <summary>
		/// Counts display columns through column col, with tabs advancing to the next multiple of
		/// 4. For example, in "\tab", col 1 gives 4 for the tab and then 5 for 'a'. Positions past
		/// the end of the text count as one column each.
		/// </summary>
		public int CalculateActualOffset(int line, int col)
		{
			string text = theCodeFile.GetDocLineText(line);
			int nMaxChar = text.Length;
			int actualIndex = 0;
			int tablength = 4;
			for (int i = 0; i <= col; i++)
			{
				if (i < nMaxChar && text[i] == '\t')
				{
					actualIndex += tablength - (actualIndex % tablength);
				}
				else
				{
					actualIndex++;
				}
			}
			return actualIndex;
		}

		/// <summary>
		/// Whole characters that fit beside the margin; for example, width 300, margin 10 and a
		/// character width of 7 give 41.
		/// </summary>
		public int GetScreenChars()
		{
			float charWidth = MeasureCharWidthA();
			return (int)((theControl.ClientSize.Width - marginX) / charWidth);
		}

		public void ScrollToChar(int nNewOffset)
		{
			theControl.ScrollToChar(nNewOffset, true);
		}

		/// <summary>
		/// Scrolls the least needed so that (line, col) is on screen. Vertically, a line below the
		/// screen becomes the bottom row and a line above becomes the top row, clamped to the file.
		/// Horizontally, the tab-expanded column is kept inside the character window; for example,
		/// with 40 screen characters, offset 0 and a target of 55, the offset becomes 15. It is
		/// then clamped to the range from 0 to MaxLineLength-1.
		/// </summary>
		public void EnsureVisible(int line, int col)
		{
			int nLineCount = theCodeFile.GetLineCount();
			int nTopIndex = PageYCoordinateToLineIndex(marginY);
			int nNewTopLine = nTopIndex;

			// check whether the line is on view (vertically)
			if (line >= nNewTopLine + GetScreenLines())
			{
				nNewTopLine = line - GetScreenLines() + 1;
			}
			if (line < nNewTopLine)
			{
				nNewTopLine = line;
			}
			if (nNewTopLine < 0) nNewTopLine = 0;
			if (nNewTopLine >= nLineCount) nNewTopLine = nLineCount - 1;

			// scroll
			if (nTopIndex != nNewTopLine)
			{
				ScrollToLine(nNewTopLine);
			}

			// check whether the character is on view (horizontally)
			int nNewOffset = CalculateActualOffset(line, col);
			int nOffsetChar = theControl.m_nOffsetChar;
			int nScreenChars = GetScreenChars();
			if (nNewOffset > nOffsetChar + nScreenChars)
			{
				nOffsetChar = nNewOffset - nScreenChars;
			}
			if (nNewOffset < nOffsetChar)
			{
				nOffsetChar = nNewOffset;
			}
			if (nOffsetChar >= theControl.MaxLineLength) nOffsetChar = theControl.MaxLineLength - 1;
			if (nOffsetChar < 0) nOffsetChar = 0;
			// scroll
			if (theControl.m_nOffsetChar != nOffsetChar)
			{
				ScrollToChar(nOffsetChar);
			}
		}

	}
	#endregion
}
