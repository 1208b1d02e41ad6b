using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BraraVan
{
	/// <summary>
	/// list view control
	/// </summary>
	public class CMListCtrl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Rows are laid out in world coordinates. Row n's top is marginY + n * (lineHeight +
		/// lineSpace), and hit tests, invalidation and paint ranges all use this same pitch.
		/// </summary>
		private const float marginX = 2.0f;		// rectangle distance from left edge
		private const float marginY = 2.0f;		// rectangle distance from top
		private const float lineSpace = 5.0f;	// space between lines

		// main use variebles:
		private ArrayList listData;
		private Font mainFont;			// font used for main text
		private Font exFont;
		private Brush mainBrush;
		private Brush visitedBrush;
		private Brush numBrush;
		private Brush exBrush;
		private StringFormat stringFormat; // tab stop kept here
		private bool formatted;			 // whether string formatted 

		private float lineHeight;			// height of single line

		// miscellaneous:
		private float spaceWidth;		// char width used in stringformat's tab stop
		float _MainTextWidth;			// when not zero, every line's main text has this width

		/// <summary>
		/// document size
		/// </summary>
		public System.Drawing.Size _docSize;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;

		/// <summary>
		/// Holds the line and part whose tooltip is showing, or -1 for none. A tip is shown only
		/// when the pointer reaches a different line or part, so it is not restarted on every move.
		/// </summary>
		private int TipAtLine = -1;
		private int TipAtPart = -1;

		/// <summary>
		/// Initializes a new instance of the <see cref="CMListCtrl"/> class.
		/// </summary>
		public CMListCtrl()
		{
			InitializeComponent();

			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer, true);

			listData = new ArrayList();

			formatted = false;

			mainFont = new Font("Microsoft Sans Serif", 9, FontStyle.Underline);
			exFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);
			mainBrush = new SolidBrush(Color.Blue);
			numBrush = new SolidBrush(Color.DarkBlue);
			exBrush = new SolidBrush(Color.Gray);
			visitedBrush = new SolidBrush(Color.DarkRed);
			_MainTextWidth = 0.0f;

			// Font.Height is the font's line spacing in whole pixels. It fixes the row pitch
			// lineHeight + lineSpace.
			lineHeight = mainFont.Height;					// height of a line

			// This is the minimum scroll extent for an empty list, the same 52 x 52 that
			// InitDocSize restores. It is set on the field, so AutoScrollMinSize stays unchanged
			// until the first assignment through DocSize.
			_docSize = new Size(52, 52);

			stringFormat = new StringFormat();		// use stringformat's tab size

			// Assigning AutomaticDelay also reassigns InitialDelay, ReshowDelay and AutoPopDelay
			// from it. The order of these two lines therefore decides which delays are in effect.
			toolTip1.InitialDelay = 100;
			toolTip1.AutomaticDelay = 0;

		}

		/// <summary>
		/// Init Document size
		/// </summary>
		private void InitDocSize()
		{
			DocSize = new Size(52, 52);
		}

		/// <summary>
		/// main text width
		/// </summary>
		public float MainTextWidth
		{
			// 0 gives each row's main text its measured width. A positive value gives every row
			// the same text column, so the extra text lines up. Setting it only repaints; rows are
			// re-measured at paint, but the scroll extent is not recomputed.
			get
			{
				return _MainTextWidth;
			}
			set
			{
				_MainTextWidth = value;
				Invalidate();
			}
		}

		/// <summary>
		/// document size
		/// </summary>
		Size DocSize
		{
			get
			{
				return _docSize;
			}
			set
			{
				// AutoScrollMinSize is what sizes the scrollbars, so changes must go through this
				// setter.
				_docSize = value;
				this.AutoScrollMinSize = _docSize;
				this.Invalidate();
			}
		}

		/// <summary>
		/// page coord to world coord
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		PointF PageToWorldCoordinates(PointF point)
		{
			// AutoScrollPosition is zero or negative once scrolled, so subtracting it adds the
			// scroll offset. When scrolled down 40 pixels, page Y 10 is world Y 50.
			return point - new SizeF(AutoScrollPosition);
		}

		/// <summary>
		/// world coord to page coord
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		PointF WorldToPageCoordinates(PointF point)
		{
			// This is the inverse of PageToWorldCoordinates. When scrolled down 40 pixels, world Y
			// 50 is page Y 10.
			return point + new SizeF(AutoScrollPosition);
		}

		/// <summary>
		/// convert to Point
		/// </summary>
		/// <param name="pointf"></param>
		/// <returns></returns>
		Point ToPoint(PointF pointf)
		{
			// Truncates toward zero, so 3.9 becomes 3 and -0.5 becomes 0.
			return new Point((int)pointf.X, (int)pointf.Y);
		}

		/// <summary>
		/// convert to pointF
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		PointF ToPointF(Point point)
		{
			return new PointF(point.X, point.Y);
		}

		/// <summary>
		/// convert to size
		/// </summary>
		/// <param name="sizef"></param>
		/// <returns></returns>
		Size ToSize(SizeF sizef)
		{
			return new Size((int)sizef.Width, (int)sizef.Height);
		}

		/// <summary>
		/// convert to sizeF
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		SizeF ToSizeF(Size size)
		{
			return new SizeF(size.Width, size.Height);
		}

		/// <summary>
		/// convert to Rectangle
		/// </summary>
		/// <param name="rectf"></param>
		/// <returns></returns>
		Rectangle ToRectangle(RectangleF rectf)
		{
			return new Rectangle(ToPoint(rectf.Location), ToSize(rectf.Size));
		}

		/// <summary>
		/// covert to rectangleF
		/// </summary>
		/// <param name="rect"></param>
		/// <returns></returns>
		RectangleF ToRectangleF(Rectangle rect)
		{
			return new RectangleF(ToPointF(rect.Location), ToSizeF(rect.Size));
		}

		/// <summary>
		/// re cal doc size
		/// </summary>
		private void ReCalcDocSize()
		{
			// This recomputes from all current items, so unlike AddItem and RefreshItemChange it
			// can shrink the width. Height is 52 plus one pitch per row: with a pitch of 20 and 3
			// items, 52 + 60 = 112. Width is the widest row plus 50, never below 52.
			InitDocSize();

			Size sz = DocSize;
			sz.Height = 52 + (int)(listData.Count * (lineHeight + lineSpace));

			for (int i = 0; i < listData.Count; i++)
			{
				CMListItem cm = (CMListItem)listData[i];

				if ((int)cm.Rect.Width + 50 > sz.Width)
				{
					sz.Width = (int)cm.Rect.Width + 50;
				}
			}

			DocSize = sz;

		}

		/// <summary>
		/// detect mouse point, return the line index and hit part
		/// </summary>
		/// <param name="point"></param>
		/// <param name="partHit"></param>
		/// <returns></returns>
		public int LineHitTest(Point point, out int partHit)
		{
			// Returns the row index under a client-area point, or -1. partHit is 1 for the icon, 2
			// for the number, 3 for the main text, 4 for the extra text, 0 for elsewhere in the
			// row rectangle and -1 for outside it. The tests use the rectangles stored by
			// MeasureItem, so they are only as current as that row's last measure.
			int line = -1;
			partHit = -1;

			PointF newpoint = PageToWorldCoordinates(ToPointF(point));

			// The cast truncates toward zero. With a pitch of 20, world Y 45 gives (45 - 2) / 20 =
			// 2.15, which is row 2. World Y 0 to 2 gives row 0, not -1.
			line = (int)((newpoint.Y - marginY) / (lineHeight + lineSpace));

			if (line < 0)
			{
				line = -1;
			}

			if (line >= listData.Count)
			{
				line = -1;
			}

			if (line != -1)
			{
				CMListItem cmd = (CMListItem)listData[line];

				// Parts are tested in this order. Rect also covers the gaps between parts and
				// reaches marginX past ExRect's right edge; points there report 0.
				if (cmd.IconRect.Contains(newpoint))
				{
					partHit = 1;
				}
				else if (cmd.NumRect.Contains(newpoint))
				{
					partHit = 2;
				}
				else if (cmd.TextRect.Contains(newpoint))
				{
					partHit = 3;
				}
				else if (cmd.ExRect.Contains(newpoint))
				{
					partHit = 4;
				}
				else if (cmd.Rect.Contains(newpoint))
				{
					partHit = 0;
				}
				else
				{
					partHit = -1;
				}

			}



			return line;

		}

		/// <summary>
		/// only the specific line invalidated
		/// </summary>
		/// <param name="index"></param>
		public void InvalidateItem(int index)
		{
			if (index < 0 || index >= listData.Count)
			{
				return;
			}

			CMListItem cm = (CMListItem)listData[index];

			PointF loc = WorldToPageCoordinates(cm.Rect.Location);

			RectangleF rectf = new RectangleF(loc, cm.Rect.Size);

			// Adds one pixel above and below, since ToRectangle truncates both position and size
			// and could otherwise miss an edge row of pixels.
			rectf.Inflate(0, 1.0f);

			this.Invalidate(ToRectangle(rectf));

		}

		/// <summary>
		/// only the item after the specific line invalidate
		/// </summary>
		/// <param name="index"></param>
		public void InvalidateAfterItem(int index)
		{
			if (index < 0 || index >= listData.Count)
			{
				return;
			}

			CMListItem cm = (CMListItem)listData[index];

			PointF loc = WorldToPageCoordinates(cm.Rect.Location);

			RectangleF rectf = new RectangleF(loc, ClientSize);

			rectf.Inflate(-loc.X, loc.Y);

			this.Invalidate(ToRectangle(rectf));

		}


		/// <summary>
		/// add an item
		/// </summary>
		/// <param name="item"></param>
		/// <param name="redraw"></param>
		public int AddItem(CMListItem item, bool redraw)
		{
			// Items are appended at the end, so no existing row moves and only the new row needs
			// measuring and repainting.
			int index = listData.Add(item);

			MeasureItem(index);

			Size sz = _docSize;
			// Grows the extent by one row instead of recomputing it. The width only ever widens
			// here.
			sz.Height += (int)(lineHeight + lineSpace);

			if ((int)item.Rect.Width + 50 > DocSize.Width)
			{
				sz.Width = (int)item.Rect.Width + 50;
			}

			DocSize = sz;

			if (redraw)
			{
				InvalidateItem(listData.Count - 1);
			}

			return index;

		}

		/// <summary>
		/// inset a new item at the specific index
		/// </summary>
		/// <param name="item"></param>
		/// <param name="index"></param>
		/// <param name="redraw"></param>
		public void InsertItem(int index, CMListItem item, bool redraw)
		{
			// Rows after index move down one pitch, but their stored rectangles keep their old
			// positions until they are re-measured. Paint does this for every row it draws.
			listData.Insert(index, item);
			MeasureItem(index);

			Size sz = _docSize;
			sz.Height += (int)(lineHeight + lineSpace);

			if ((int)item.Rect.Width + 50 > DocSize.Width)
			{
				sz.Width = (int)item.Rect.Width + 50;
			}

			DocSize = sz;

			if (redraw)
			{
				InvalidateAfterItem(index);
			}

		}

		/// <summary>
		/// delete a specific item
		/// </summary>
		/// <param name="item"></param>
		/// <param name="redraw"></param>
		public void DeleteItem(CMListItem item, bool redraw)
		{
			// Contains and IndexOf compare with Equals. A null or absent item returns without any
			// change.
			if (item == null)
			{
				return;
			}

			if (!listData.Contains(item))
			{
				return;
			}

			int index = listData.IndexOf(item);

			if (index == -1)
			{
				return;
			}

			DeleteItemAt(index, redraw);
		}

		/// <summary>
		/// delete item at specific index
		/// </summary>
		/// <param name="index"></param>
		/// <param name="redraw"></param>
		public void DeleteItemAt(int index, bool redraw)
		{
			if (index < 0 || index >= listData.Count)
			{
				return;
			}

			// Later rows move up one pitch, and their stored rectangles are refreshed only when
			// paint re-measures them.
			listData.RemoveAt(index);

			ReCalcDocSize();

			if (redraw)
			{
				InvalidateAfterItem(index - 1);
			}
		}

		/// <summary>
		/// delete all items
		/// </summary>
		/// <param name="redraw"></param>
		public void DeleteAllItems(bool redraw)
		{
			listData.Clear();

			ReCalcDocSize();

			if (redraw)
			{
				Invalidate();
			}
		}

		/// <summary>
		/// get item from control
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public CMListItem GetItem(int index)
		{
			CMListItem item = null;
			// An index outside 0 to Count - 1 returns null rather than throwing.
			if (index < 0 || index >= listData.Count)
			{
				return null;
			}

			item = (CMListItem)listData[index];
			return item;

		}

		/// <summary>
		/// refresh the specific item changes
		/// </summary>
		/// <param name="index"></param>
		public void RefreshItemChange(int index)
		{
			if (index < 0 || index >= listData.Count)
			{
				return;
			}

			// Re-measure after the item's texts change. The scroll width may grow here but never
			// shrinks.
			MeasureItem(index);

			CMListItem cm = (CMListItem)listData[index];

			Size sz = _docSize;

			if ((int)cm.Rect.Width + 50 > DocSize.Width)
			{
				sz.Width = (int)cm.Rect.Width + 50;
			}

			DocSize = sz;

			InvalidateItem(index);
		}

		/// <summary>
		/// measure char width
		/// </summary>
		/// <returns></returns>
		private float MeasureCharWidth()
		{
			// Returns the width of the 'B' in "ABC", the range starting at 1 with length 1.
			// Measuring one character inside a string with MeasureCharacterRanges leaves out the
			// padding that MeasureString puts around a whole string.
			Graphics graphics = CreateGraphics();

			System.Drawing.RectangleF rect = new RectangleF(0, 0, 0, 0);

			CharacterRange[] charRanges = {	new CharacterRange(1, 1) };

			System.Drawing.StringFormat strformat = (StringFormat)stringFormat.Clone();

			// Measure one character range of the string "ABC".
			// Areas are returned in an array of Region objects.
			SizeF size = graphics.MeasureString("ABC", mainFont);
			RectangleF rectOrigin = new RectangleF(0, 0, size.Width, size.Height);
			strformat.SetMeasurableCharacterRanges(charRanges);
			Region[] stringRegions = graphics.MeasureCharacterRanges(
				"ABC", mainFont, rectOrigin, strformat);
			// Use the GetBounds method of the Region object to find
			// the bounding rectangle of the range.

			rect = stringRegions[0].GetBounds(graphics);
			graphics.Dispose();

			return rect.Width;


		}

		private RectangleF MeasureText(Graphics graphics, string text)
		{
			System.Drawing.RectangleF rect = new RectangleF(0, 0, 0, 0);

			// Returns the bounds of the whole text laid out from (0, 0); callers use only the
			// width. Callers skip empty strings, and a null text would throw at text.Length.
			CharacterRange[] charRanges = {	new CharacterRange(0, text.Length) };

			System.Drawing.StringFormat strformat = (StringFormat)stringFormat.Clone();

			// Measure the character range of the whole text.
			// Areas are returned in an array of Region objects.
			SizeF size = graphics.MeasureString(text, mainFont);
			RectangleF rectOrigin = new RectangleF(0, 0, size.Width, size.Height);
			strformat.SetMeasurableCharacterRanges(charRanges);
			Region[] stringRegions = graphics.MeasureCharacterRanges(
				text, mainFont, rectOrigin, strformat);
			// Use the GetBounds method of the Region object to find
			// the bounding rectangle of the range.

			rect = stringRegions[0].GetBounds(graphics);

			return rect;

		}

		/// <summary>
		/// set tab size
		/// </summary>
		private void SetStringFormat()
		{
			// Fills the shared stringFormat used by every DrawString in paint. NoClip lets text
			// draw past its layout rectangle instead of being cut at the edge.
			float tabSize = MeasureCharWidth();

			spaceWidth = (float)tabSize;

			// Define string parameters.
			stringFormat.FormatFlags = StringFormatFlags.NoClip;

			// set Tab Size
			float firstTabOffset = 0.0f;
			// There are twenty tab stops, each four character widths apart. If 'B' measures 7
			// pixels, tabs fall every 28 pixels.
			float[] tabStops = new float[20];
			for (int i = 0; i < (int)tabStops.GetLength(0); i++)
			{
				tabStops[i] = (float)tabSize * 4;
			}

			stringFormat.SetTabStops(firstTabOffset, tabStops);
		}

		// move a line
		private void MoveItem(int index, bool up)
		{
			if (index < 0 || index >= listData.Count)
			{
				return;
			}

			CMListItem cm = (CMListItem)listData[index];

			float sp = up ? -(lineHeight + lineSpace) : lineHeight + lineSpace;

			cm.NumRect.Offset(0, sp);
			cm.IconRect.Offset(0, sp);
			cm.TextRect.Offset(0, sp);
			cm.ExRect.Offset(0, sp);
			cm.Rect.Offset(0, sp);
		}

		// measure a item

		private void MeasureItem(int index)
		{
			if (index < 0 || index >= listData.Count)
			{
				return;
			}

			CMListItem cm = (CMListItem)listData[index];

			// A row's position depends on its index, so every rectangle here must be recomputed
			// whenever the item's index changes.
			float ypos = marginY + index * (lineHeight + lineSpace);

			Graphics graphics = CreateGraphics();

			float width = 0.0f;

			// The layout runs from the left in world units: the icon is 10 wide at x 2, and the
			// number starts at x 14. The main text starts 2 * marginX after the number, and the
			// extra text 5 after the main text.
			cm.IconRect = new RectangleF(marginX, ypos, 10.0f, lineHeight);

			// num

			RectangleF textRect2 = MeasureText(graphics, string.Format("{0:00}", index + 1));

			// The number is measured as it is drawn, from 1 and padded by "{0:00}" to at least two
			// digits: index 3 is measured as "04" and index 120 as "121".
			width = textRect2.Width;

			cm.NumRect = new RectangleF(marginX + cm.IconRect.Width + marginX, ypos, width, lineHeight);

			// main text

			if (_MainTextWidth == 0.0f)
			{
				width = 0.0f;
				if (cm.ItemText.Length > 0)
				{
					RectangleF textRect3 = MeasureText(graphics, cm.ItemText);

					width = textRect3.Width;
				}

				cm.TextRect = new RectangleF(cm.NumRect.X + cm.NumRect.Width + marginX * 2, ypos, width, lineHeight);
			}
			else
			{
				cm.TextRect = new RectangleF(cm.NumRect.X + cm.NumRect.Width + marginX * 2, ypos, _MainTextWidth, lineHeight);
			}

			// extext

			width = 0.0f;

			// ExRect keeps width 0 when there is no extra text. ItemExText must not be null.
			if (cm.ItemExText.Length > 0)
			{
				width = MeasureText(graphics, cm.ItemExText).Width;
			}

			cm.ExRect = new RectangleF(cm.TextRect.X + cm.TextRect.Width + 5.0f, ypos, width, lineHeight);

			// Rect's width is ExRect's right edge, measured from 0, while Rect starts at marginX.
			// The row rectangle therefore extends marginX past the extra text.
			cm.Rect = new RectangleF(cm.IconRect.X, ypos, cm.ExRect.X + cm.ExRect.Width, lineHeight);
			graphics.Dispose();
		}


		/// <summary>
		/// set format
		/// </summary>
		public void ResetFormat()
		{
			// The measurement runs only once. formatted then stays true, so tab stops are never
			// rebuilt afterwards.
			if (formatted)
			{
				return;
			}

			SetStringFormat();

			formatted = true;
		}

		private void CMListCtrl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;

			// Tab stops must exist before the DrawString calls below use stringFormat.
			ResetFormat();

			int xpos;
			int ypos;
			int firstVisibleLine;
			int lastVisibleLine;
			int i;
			CMListItem item;
			PointF point;
			Brush b;

			Point point2 = AutoScrollPosition;
			xpos = point2.X;
			ypos = AutoScrollPosition.Y;

			// Items hold world coordinates, so translating by the scroll position lets them be
			// drawn exactly as stored.
			graphics.TranslateTransform(xpos, ypos);

			Rectangle rect = e.ClipRectangle;
			firstVisibleLine = rect.Top;
			firstVisibleLine -= ypos;			// 在 可视 客户区窗口坐标系统内的行索引(client window)

			// This is the same row formula as LineHitTest, applied to the top of the clip
			// rectangle.
			firstVisibleLine = (int)((firstVisibleLine - marginY) / (lineHeight + lineSpace));		// line index

			if (firstVisibleLine == -1)
			{
				firstVisibleLine = 0;
			}

			lastVisibleLine = e.ClipRectangle.Bottom;
			lastVisibleLine -= ypos;			// 在 可视 客户区窗口坐标系统内的行索引 (client window)

			lastVisibleLine = (int)((lastVisibleLine - marginY) / (lineHeight + lineSpace));

			if (lastVisibleLine >=
				listData.Count || lastVisibleLine == -1)
			{
				lastVisibleLine = listData.Count - 1;
			}

			// for safety
			if (firstVisibleLine > 0)
			{
				// The range is widened by one row on each side, so rows only partly inside the
				// clip rectangle are still drawn.
				firstVisibleLine--;
			}

			if (lastVisibleLine <= listData.Count)
			{
				lastVisibleLine++;
			}

			for (i = firstVisibleLine; i < lastVisibleLine; i++)
			{
				item = (CMListItem)listData[i];

				// Rows are re-measured on every paint, so stored rectangles follow each row's
				// current index after inserts and deletes. Hit tests depend on this.
				MeasureItem(i);

				point = item.IconRect.Location;
				// Vector markers are centred on the vertical middle of the icon rectangle. Image
				// markers use its top-left corner instead.
				point.Y += lineHeight / 2;

				switch (item.Type)
				{
					case CMListItemType.LIT_BOOKMARK:
						DrawBookMarker(graphics, point);
						break;

					case CMListItemType.LIT_BREAKPOINT:
						DrawBreakpoint(graphics, point);
						break;

					case CMListItemType.LIT_CURSELECTION:
						DrawCurrentSelection(graphics, point);
						break;

					case CMListItemType.LIT_FUNCTION:
						DrawFunction(graphics, item.IconRect.Location, item.image);
						break;

					case CMListItemType.LIT_SINGLELINE:
						DrawSingleLine(graphics, item.IconRect.Location, item.image);
						break;

					case CMListItemType.LIT_OPENDOCUMENT:
						DrawOpenDoc(graphics, item.IconRect.Location, item.image);
						break;

					case CMListItemType.LIT_SEARCHRESULT:
						DrawSearchResult(graphics, point);
						break;
				}

				// Displayed numbers start at 1 and use at least two digits, so row 0 shows "01".
				graphics.DrawString(string.Format("{0:00}", i + 1), mainFont, numBrush, item.NumRect.Location, stringFormat);

				b = null;

				if (!item.Visited)
				{
					b = mainBrush;
				}
				else
				{
					b = visitedBrush;
				}

				// With a fixed main text width, the text is laid out inside TextRect. Otherwise it
				// is drawn from TextRect's corner with no layout box.
				if (_MainTextWidth > 0.0f)
				{
					graphics.DrawString(item.ItemText, mainFont, b, item.TextRect, stringFormat);
				}
				else
				{
					graphics.DrawString(item.ItemText, mainFont, b, item.TextRect.Location, stringFormat);
				}

				graphics.DrawString(item.ItemExText, exFont, exBrush, item.ExRect.Location, stringFormat);



			}


		}

		/// <summary>
		/// draw book mark
		/// </summary>
		/// <param name="g"></param>
		/// <param name="point"></param>
		void DrawBookMarker(Graphics g, PointF point)
		{
			// Draws the outline of a right-pointing triangle, 10 high and 5 wide, with its upright
			// side at x + 3.
			int x = (int)point.X + 3;
			int y = (int)point.Y + 1;

			Pen p;

			p = Pens.Blue;

			g.DrawLine(p, x, y - 5, x, y + 5);
			g.DrawLine(p, x, y - 5, x + 5, y);
			g.DrawLine(p, x, y + 5, x + 5, y);
		}

		/// <summary>
		/// draw break point
		/// </summary>
		/// <param name="g"></param>
		/// <param name="point"></param>
		void DrawBreakpoint(Graphics g, PointF point)
		{
			int x = (int)point.X + 3;
			int y = (int)point.Y + 1;

			Pen p;

			p = Pens.Red;

			g.DrawLine(p, x, y - 5, x, y + 5);
			g.DrawLine(p, x, y - 5, x + 5, y);
			g.DrawLine(p, x, y + 5, x + 5, y);
		}

		/// <summary>
		/// draw current sel
		/// </summary>
		/// <param name="g"></param>
		/// <param name="point"></param>
		void DrawCurrentSelection(Graphics g, PointF point)
		{
			int x = (int)point.X + 3;
			int y = (int)point.Y + 1;

			Pen p;

			p = Pens.Red;

			g.DrawLine(Pens.Yellow, x, y - 4, x, y + 4);
			g.DrawLine(Pens.Yellow, x + 1, y - 2, x + 1, y + 2);
			g.DrawLine(Pens.Yellow, x + 2, y - 1, x + 2, y + 1);
			g.DrawLine(Pens.Yellow, x, y, x + 5, y);
		}

		// draw search result
		void DrawSearchResult(Graphics g, PointF point)
		{
			int x = (int)point.X + 3;
			int y = (int)point.Y + 1;

			Pen p;

			p = Pens.Orange;

			g.DrawLine(p, x, y - 4, x, y + 4);
			g.DrawLine(p, x + 1, y - 2, x + 1, y + 2);
			g.DrawLine(p, x + 2, y - 1, x + 2, y + 1);
			g.DrawLine(p, x, y, x + 5, y);
		}

		// DrawFunction
		void DrawFunction(Graphics g, PointF point, Image img)
		{
			if (img != null)
			{
				// The image is drawn 2 pixels below the icon rectangle's top, and only when one is
				// set. A row of this type with no image shows no marker.
				g.DrawImage(img, point.X, point.Y + 2);
			}

		}

		// 单行标记
		void DrawSingleLine(Graphics g, PointF point, Image img)
		{
			if (img != null)
			{
				g.DrawImage(img, point.X, point.Y + 2);
			}

		}

		// open document marker
		void DrawOpenDoc(Graphics g, PointF point, Image img)
		{
			if (img != null)
			{
				g.DrawImage(img, point.X, point.Y + 2);
			}

		}

		/// <summary>
		/// get item default tip
		/// </summary>
		/// <param name="itemtype"></param>
		/// <returns></returns>
		string GetDefaultTypeTip(CMListItemType itemtype)
		{
			// Returns an empty string for any other value. MouseMove shows no icon tooltip in that
			// case.
			string str = "";

			switch (itemtype)
			{
				case CMListItemType.LIT_BOOKMARK:
					str = "Bookmark";
					break;

				case CMListItemType.LIT_BREAKPOINT:
				str = "Breakpoint";
					break;

				case CMListItemType.LIT_CURSELECTION:
				str = "Current Selection";
					break;

				case CMListItemType.LIT_FUNCTION:
					str = "Function";
					break;

				case CMListItemType.LIT_OPENDOCUMENT:
				str = "Open Document";
					break;

				case CMListItemType.LIT_SEARCHRESULT:
				str = "Search Result";
					break;

				case CMListItemType.LIT_SINGLELINE:
					str = "Single Line";
					break;
			}

			return str;

		}

		private void CMListCtrl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a left click on the main text, part 3, marks the row visited and repaints it
			// with visitedBrush.
			if (e.Button != MouseButtons.Left)
			{
				return;
			}

			// arg:line: line hit index 
			int textpart = -1;
			int line = LineHitTest(e.Location, out textpart);

			if (line >= 0 && line < listData.Count && textpart == 3)
			{
				CMListItem item = (CMListItem)listData[line];
				item.Visited = true;

				InvalidateItem(line);
			}

		}

		private void CMListCtrl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The cursor is reset on each move, and only part 3 switches to the hand cursor.
			Cursor = Cursors.Default;
			int textpart = -1;
			int line = LineHitTest(e.Location, out textpart);

			if (line < 0 || line >= listData.Count)
			{
				// Clearing the remembered line and part lets the tip show again when the pointer
				// returns to the same place.
				toolTip1.Hide(this);
				TipAtLine = -1;
				TipAtPart = -1;

				return;
			}

			CMListItem item = (CMListItem)listData[line];

			// Built in world coordinates from the row top plus one line height plus 10, so the tip
			// sits just below the row, then shifted to client coordinates.
			Point point = new Point(e.X + 15, (int)item.IconRect.Location.Y + (int)lineHeight + 10);

			Point point2 = ToPoint(WorldToPageCoordinates(ToPointF(point)));

			switch (textpart)
			{
				case 1:
					String str = "";
					if (item.TypeTip.Length == 0)
					{
						str = GetDefaultTypeTip(item.Type);
					}
					else
					{
						str = item.TypeTip;
					}

					if (line != TipAtLine || textpart != TipAtPart)
					{
						if (str.Length > 0)
						{
							toolTip1.Show(str, this, point2, 2000);
							TipAtLine = line;
							TipAtPart = textpart;
						}
					}

					break;

				case 3:
					Cursor = Cursors.Hand;

					if (line != TipAtLine || textpart != TipAtPart)
					{
						if (item.MainTip.Length > 0)
						{
							toolTip1.Show(item.MainTip, this, point2, 2000);
							TipAtLine = line;
							TipAtPart = textpart;
						}
					}

					break;

				case 2:
				default:
					// No tip is shown over the number or elsewhere in the row. Clearing the
					// remembered part lets the icon or text show its tip again on return.
					TipAtLine = -1;
					TipAtPart = -1;

					break;
			}


		}

		private void CMListCtrl_MouseEnter(object sender, System.EventArgs e)
		{

		}

		private void CMListCtrl_MouseLeave(object sender, System.EventArgs e)
		{
			// The shown tip is forgotten, so re-entering the same part shows it again.
			TipAtLine = -1;
			TipAtPart = -1;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// CMListCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.DoubleBuffered = true;
			this.Name = "CMListCtrl";
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CMListCtrl_MouseMove);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.CMListCtrl_MouseClick);
			this.MouseEnter += new System.EventHandler(this.CMListCtrl_MouseEnter);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.CMListCtrl_Paint);
			this.MouseLeave += new System.EventHandler(this.CMListCtrl_MouseLeave);
			this.ResumeLayout(false);

		}
		#endregion

	}

	/// <summary>
	/// list item type
	/// </summary>
	public enum CMListItemType
	{
		/// <summary>
		/// LIT_SINGLELINE
		/// </summary>
		LIT_SINGLELINE,
		/// <summary>
		/// LIT_BOOKMARK
		/// </summary>
		LIT_BOOKMARK,
		/// <summary>
		/// LIT_OPENDOCUMENT
		/// </summary>
		LIT_OPENDOCUMENT,
		/// <summary>
		/// LIT_CURSELECTION
		/// </summary>
		LIT_CURSELECTION,
		/// <summary>
		/// LIT_FUNCTION
		/// </summary>
		LIT_FUNCTION,
		/// <summary>
		/// LIT_BREAKPOINT
		/// </summary>
		LIT_BREAKPOINT,
		/// <summary>
		/// LIT_SEARCHRESULT
		/// </summary>
		LIT_SEARCHRESULT
	}

}
