using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace BraraVan
{
	/// <summary>
	/// CMSearch Tool Window Customized Control.
	/// </summary>
	public class CMSearchCtrl : System.Windows.Forms.UserControl
	{
		//components for control render
		#region components private members

		private System.Collections.ArrayList	listMapExact;			//list items of exact match group in current map
		private System.Collections.ArrayList	listMapNearMatch;		//list items of near match group in current map
		private System.Collections.ArrayList	listMapPartMatch;		//list items of part match group in current map
		private System.Collections.ArrayList	listDocExact;			//list items of exact match group in current document
		private System.Collections.ArrayList	listDocNearMatch;		//list items of near match group in current document
		private System.Collections.ArrayList	listDocPartMatch;		//list items of part match group in current document
		private System.Collections.ArrayList	listPrjExact;			//list items of exact match group in current project	
		private System.Collections.ArrayList	listPrjNearMatch;		//list items of near match group in current project
		private System.Collections.ArrayList	listPrjPartMatch;		//list items of part match group in current project	

		private System.Drawing.RectangleF		rectZoneMap;			// rectangle area of current map category
		private System.Drawing.RectangleF		rectZoneDoc;			// rectangle area of current document category
		private System.Drawing.RectangleF		rectZonePrj;			// rectangle area of current project category
		private System.Drawing.Font				mainFont;				// the font which draw the text	
		private System.Drawing.Font				extFont;				// the font which draw the text	
		private System.Drawing.Font				hdrFont;				// the font which draw the text	
		private System.Drawing.Brush			mainBrush;				// the brush which draw the main symbol text
		private System.Drawing.Brush			exactBrush;				// the brush which draw the exact symbol text
		private System.Drawing.Brush			nearBrush;				// the brush which draw the near symbol text
		private System.Drawing.Brush			hdrBrush;				// the brush which draw the main symbol text
		private System.Drawing.Brush			extBrush;				// the brush which draw the ext text
		private System.Drawing.Brush			selectedBrush;			// the brush which draw the selected symbol text

		private System.Drawing.StringFormat		stringFormat;			// string format for draw string
		private float							lineHeight;				// height of line, measured in Y
		private float							spaceWidth;				// measured in X

		private const float marginX	= 2;								// margin in X-axis, AutoScrollMinSize
		private const float marginY	= 2;								// margin in Y-axis, AutoScrollMinSize
		private const float marginInterX = 3;							// each item margin in X-axis, AutoScrollMinSize
		private const float hdrSpace = 30;								// header height
		private const float contentLeftMargin = 10;						// width of the icon area of an item

		/// <summary>
		/// Header tooltips use these negative line indices so they never match item rows (0 and up)
		/// or -1, which means no tip.
		/// </summary>
		private const int ISP_HDRMAP_LINEINDEX = -1000;					// tip line index of map header
		private const int ISP_HDRDOC_LINEINDEX = -1001;					// tip line index of doc header
		private const int ISP_HDRPRJ_LINEINDEX = -1002;					// tip line index of prj header

		private float							_MainTextWidth = 0;		// width of text displayed which based on largest item

		public System.Drawing.Size				_docSize;				// Size of document area, used for AutoScrollMinSize
		private const float lineSpace = 5;								// Space between lines

		private bool							formatted = false;		// formatted string

		/// <summary>
		/// The current selected item.
		/// </summary>
		private CMIdxSearchItem					selectedItem = null;	// current selected item

		/// <summary>
		/// The form for selecting a project.
		/// </summary>
		public System.Windows.Forms.Form		selPrjFrm;

		/// <summary>
		/// The form holding this control.
		/// </summary>
		public System.Windows.Forms.Form		parentForm;

		private System.ComponentModel.IContainer components;

		#endregion

		#region Tool tip relative members
		private System.Windows.Forms.ToolTip toolTip1;				// tooltip ctrl member
		private int TipAtLine = -1;									// line index of the current tip
		private CMIdxSearchLinePart TipAtPart = CMIdxSearchLinePart.ISP_UNKNOWN;	// line part of the current tip
		#endregion

		#region header relative members
		private string							_hdrTextMap = "Current Map";		// header text for map category
		private string							_hdrTextDoc = "Active Document";	// header text for doc category
		private string							_hdrTextPrj = "Current Project [+]";// header text for prj category
		private string							_hdrTipMap = "";					// tooltip text for map category header
		private string							_hdrTipDoc = "";					// tooltip text for doc category header
		private string							_hdrTipPrj = "";					// tooltip text for prj category header
		#endregion

		#region flags
		private bool _mapVisible = true;
		private bool _docVisible = true;
		private bool _prjVisible = true;
		#endregion

		#region event handler

		private SearchItemClickedHandler	itemClicked;	

		/// <summary>
		/// On multi-thread mode, for every add and remove operation, lock the event itemClicked first. 
		/// Don't invoke any event with "itemClicked" until the operation done and unlock the event "itemClicked".
		/// </summary>
		#endregion
		public event SearchItemClickedHandler ItemClicked{
			// Synchronized locks on the control instance, so adding and removing handlers are
			// serialized with each other.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{ itemClicked += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{ itemClicked -= value; }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public CMSearchCtrl()
		{
			InitializeComponent();
			// All drawing happens in Paint and is double-buffered.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			listMapExact = new ArrayList();
			listMapNearMatch = new ArrayList();
			listMapPartMatch = new ArrayList();
			listDocExact = new ArrayList();
			listDocNearMatch = new ArrayList();
			listDocPartMatch = new ArrayList();
			listPrjExact = new ArrayList();
			listPrjNearMatch = new ArrayList();
			listPrjPartMatch = new ArrayList();

			mainFont = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular);
			extFont = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular);
			mainBrush = new SolidBrush(Color.DarkGray);
			exactBrush = new SolidBrush(Color.DarkBlue);
			nearBrush = new SolidBrush(Color.SkyBlue);
			extBrush = new SolidBrush(Color.LightGray);
			hdrFont = new Font("Microsoft Sans Serif", 9f, FontStyle.Underline);
			hdrBrush = new SolidBrush(Color.DarkGray);
			selectedBrush = new SolidBrush(Color.DarkRed);

			Width = 464;
			_MainTextWidth = 0;
			lineHeight = mainFont.Height;
			_docSize = new Size(52, 52);
			stringFormat = new StringFormat();
			formatted = false;

			// toolTip1 is created by InitializeComponent, which must run first.
			toolTip1.InitialDelay = 100;
			toolTip1.AutomaticDelay = 0;

			// InitDocSize sets AutoScrollMinSize to 52 by 52, and the zones are then computed from
			// that size so items measured later have a column.
			InitDocSize();
			CalcZones();
		}

		public bool MapVisible
		{
			get { return _mapVisible;}
			set 
			{
				if (_mapVisible == value)
					return;
				_mapVisible = value;
				// When all three columns are hidden the whole control hides; it still
				// recalculates, and AdjustControlSize gives it width 0. A column made visible
				// shows it again.
				if (!_mapVisible && !_docVisible && !_prjVisible)
					Hide ();
				else
					Show ();
				CalcZones ();
				AdjustControlSize ();
				Invalidate ();
			}
		}
		public bool DocVisible
		{
			get { return _docVisible;}
			set 
			{
				if (_docVisible == value)
					return;
				_docVisible = value;	
				if (!_mapVisible && !_docVisible && !_prjVisible)
					Hide ();
				else
					Show ();
				CalcZones ();
				AdjustControlSize ();
				Invalidate ();
			}
		}
		public bool PrjVisible
		{
			get { return _prjVisible;}
			set 
			{
				if (_prjVisible == value)
					return;
				_prjVisible = value;
				if (!_mapVisible && !_docVisible && !_prjVisible)
					Hide ();
				else
					Show ();
				CalcZones ();
				AdjustControlSize ();
				Invalidate ();
			}
		}

		/// <summary>
		/// Header text for Current Map.
		/// </summary>
		public string MapHdrText
		{
			get {return _hdrTextMap;}
			set 
			{
				// Header text changes only trigger a repaint. Header hit areas are measured from
				// the current text at each hit test.
				if (_hdrTextMap == value)
					return;
				_hdrTextMap = value;
				Invalidate ();
			}
		}

		/// <summary>
		/// Header text for Current Document.
		/// </summary>
		public string DocHdrText
		{
			get {return _hdrTextDoc;}
			set 
			{
				if (_hdrTextDoc == value)
					return;
				_hdrTextDoc = value;
				Invalidate ();
			}
		}

		/// <summary>
		/// Header text for Current Project.
		/// </summary>
		public string PrjHdrText
		{
			get {return _hdrTextPrj;}
			set 
			{
				if (_hdrTextPrj == value)
					return;
				_hdrTextPrj = value;
				Invalidate ();
			}
		}

		#region private methods

		/// <summary>
		/// Internal use only. calculate zone of categories.
		/// </summary>
		private void CalcZones ()
		{
			int control_width = 151;
			int offsetX1 = 0;			//by this divider is visible

			int offsetX2 = 0;			// by this divider is visible


			Rectangle rect = ClientRectangle;
			int control_height = rect.Height;

			//determine where divider is visible
			offsetX1 = 0;
			offsetX2 = 0;
			// Hidden columns take no space: each visible column before another pushes it right by
			// 151 + 3 = 154. With the map hidden and the document shown, the document column
			// starts at X 2 and the project column at 156. The map zone is still computed when
			// hidden but is neither hit-tested nor drawn.
			if (_mapVisible)
				offsetX1 = control_width + (int)marginInterX;
			if (_docVisible)
				offsetX2 = control_width + (int)marginInterX;

			//else offset == 0 that divider is invisible

			rectZoneMap = new RectangleF (ClientRectangle.X + (int)marginX,
											ClientRectangle.Y + (int)marginY+(int)hdrSpace,
												control_width,
													_docSize.Height);

				rectZoneDoc = new RectangleF (ClientRectangle.X + (int)marginX + offsetX1,
											ClientRectangle.Y + (int)marginY + (int)hdrSpace,
												control_width,
													_docSize.Height);

				rectZonePrj = new RectangleF (ClientRectangle.X + (int)marginX + offsetX1 + offsetX2,
											ClientRectangle.Y + (int)marginY + (int)hdrSpace,
												control_width,
													_docSize.Height);
			
			}
		/// <summary>
		/// Internal use only, calculate window space
		/// </summary>
		private void AdjustControlSize ()
		{
			// Each visible column claims 156 px, so three columns give 468 and none gives 0. The
			// host form takes the same width, so parentForm must be set before any visibility
			// change.
			int control_width = 156;
			int totalSpace = 0;
			if (_docVisible)
				totalSpace = totalSpace + control_width;
			if (_mapVisible)
				totalSpace = totalSpace + control_width;
			if (_prjVisible)
				totalSpace = totalSpace + control_width;

			Width = totalSpace;
			parentForm.Width = Width;
		}
		/// <summary>
		/// Get default document area size.
		/// </summary>
		private void InitDocSize()
		{
			DocSize = new Size(52, 52);
		}

		/// <summary>
		/// Width of text displayed which based on largest item. Uint in point.
		/// If lay down user control upon the special chinese language OS platform, 
		/// must figure out this property as the content value setting. For example,
		/// if unicode test string displayed width in Win98 is 75 point, it is huge enough.
		/// </summary>
		public float MainTextWidth
		{
			get{return _MainTextWidth;}
			set
			{
				_MainTextWidth = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Document area size.
		/// </summary>
		private Size DocSize
		{
			get
			{
				
				
					return _docSize;
				}
			set
			{
				
				
				_docSize = value;
				AutoScrollMinSize = _docSize;
				Invalidate();
			}
		}

		/// <summary>
		/// Convert the points from page coordinates to world coordinates
		/// </summary>
		/// <param name="point">point in page coordinates</param>		
		/// <returns>point in world coordinates</returns>
		private PointF PageToWorldCoordinates(PointF point)
		{
			// AutoScrollPosition is zero or negative once scrolled, so subtracting it adds the
			// scroll distance. Scrolled down 40, it is (0, -40), and page Y 10 maps to world Y 50.
			return (point - new SizeF(AutoScrollPosition));
		}

		/// <summary>
		/// Convert the points from world coordinates to page coordinates
		/// </summary>
		/// <param name="point">point in world coordinates</param>
		/// <returns>point in page coordinates</returns>
		private PointF WorldToPageCoordinates(PointF point)
		{
			return (point + new SizeF(AutoScrollPosition));
		}

		/// <summary>
		/// Convert PointF to Point
		/// </summary>
		/// <param name="pointf"></param>
		/// <returns>Point</returns>
		private Point ToPoint(PointF pointf)
		{
			return new Point((int)pointf.X, (int)pointf.Y);
		}

		/// <summary>
		/// Convert Point to PointF
		/// </summary>
		/// <param name="point"></param>
		/// <returns>PointF</returns>
		private PointF ToPointF(Point point)
		{
			return new PointF((float)point.X, (float)point.Y);
		}

		/// <summary>
		/// Convert SizeF to Size
		/// </summary>
		/// <param name="sizef"></param>
		/// <returns>Size</returns>
		private Size ToSize(SizeF sizef)
		{
			return new Size((int)sizef.Width, (int)sizef.Height);
		}

		/// <summary>
		/// Convert Size to SizeF
		/// </summary>
		/// <param name="size"></param>
		/// <returns>SizeF</returns>
		private SizeF ToSizeF(Size size)
		{
			return new SizeF((float)size.Width, (float)size.Height);
		}

		/// <summary>
		/// Convert RectangleF to Rectangle
		/// </summary>
		/// <param name="rectf"></param>
		/// <returns>Rectangle</returns>
		private Rectangle ToRectangle(RectangleF rectf)
		{
			return new Rectangle(ToPoint(rectf.Location), ToSize(rectf.Size));
		}

		/// <summary>
		/// Convert Rectangle to RectangleF
		/// </summary>
		/// <param name="rect"></param>
		/// <returns>RectangleF</returns>
		private RectangleF ToRectangleF(Rectangle rect)
		{
			return new RectangleF(ToPointF(rect.Location), ToSizeF(rect.Size));
		}


		private void ReCalcDocSize()
		{
			// Width is kept from the current DocSize and only the height is recomputed. This
			// method resizes parentForm, so that form must be set before items are added or
			// removed.
			Size tempSize = DocSize;

			//Redefine DocSize
			//calc the height
			int height = 0;
			int tempHeight = 0;	

			// A column needs 30 + 2 + (items + 1) * (lineHeight + lineSpace), one spare row
			// included, and the tallest visible column wins. With lineHeight 14 and 5 items: 32 +
			// 6 * 19 = 146.
			if (_mapVisible)
			{
				tempHeight = (int)hdrSpace + (int)marginY + 
					(int)(	(listMapExact.Count +listMapNearMatch.Count +listMapPartMatch.Count + 1)
					* (lineHeight + lineSpace));
				height = tempHeight > height ? tempHeight : height;
			}

			if (_docVisible)
			{
				tempHeight = (int)hdrSpace + (int)marginY + (int)(
					(listDocExact.Count +
					listDocNearMatch.Count +
					listDocPartMatch.Count + 1)
					* (lineHeight + lineSpace));
				height = tempHeight > height ? tempHeight : height;
			}

			if (_prjVisible)
			{
				tempHeight = (int)hdrSpace + (int)marginY + (int)(
					(listPrjExact.Count +
					listPrjNearMatch.Count +
					listPrjPartMatch.Count + 1)
					* (lineHeight + lineSpace));
				height = tempHeight > height ? tempHeight : height;
			}
			tempSize.Height = height;

			// Control and host form heights are the content height plus 10, held between 150 and
			// 320, so 146 becomes 156. Only the control is clamped. DocSize keeps the full height,
			// so AutoScrollMinSize lets the rest scroll.
			height = height + (int)marginY * 5;

			if (height < 150)
			{
				Height = 150;
				parentForm.Height = Height;
			}

			else if (height > 320)
			{
				Height = 320;
				parentForm.Height = 320;
			}
			else
			{
				Height = height;
				parentForm.Height = height;
			}

			CalcZones ();
			DocSize = tempSize;
		}		
		/// <summary>
		/// Determines whether the coordinates which represents a mouse click is on the rectangle of a
		/// search item's image or text.
		/// </summary>
		/// <param name="point">
		/// the location which should represent a mouse click in page (client) coordinates.
		/// </param>
		/// <returns>
		/// CMIdxSearchPosition. 
		/// In case the location given was on a part of a search item, the structure will contain
		/// information about which search item was clicked and what part of it.
		/// In case the location is not on some part of a search item, the returned structure will 
		/// specify CMIdxSearchLinePart.UNKNOWN.
		/// </returns>
		public CMIdxSearchPosition LineHitTest(Point point)
		{
			CMIdxSearchPosition resultSIStruct = new CMIdxSearchPosition();
			//convert the location of page coordinates to world coordinates.
			PointF item = PageToWorldCoordinates(ToPointF(point));

			ArrayList list1 = null, list2 = null, list3 = null;
			int lineIndex = -1; // the index of iteam which is hitted

			//search in the category of maps
			if (_mapVisible && rectZoneMap.Contains(item))
			{
				resultSIStruct.category = CMIdxSearchItemCategory.ISC_CURRENTMAP;
				list1 = listMapExact;
				list2 = listMapNearMatch;
				list3 = listMapPartMatch;
			}
			//search in the category of document
			else if (_docVisible && rectZoneDoc.Contains(item))
			{
				resultSIStruct.category = CMIdxSearchItemCategory.ISC_CURRENTDOC;
				list1 = listDocExact;
				list2 = listDocNearMatch;
				list3 = listDocPartMatch;
			}
			//search in the category of project
			else if (_prjVisible && rectZonePrj.Contains(item))
			{
				resultSIStruct.category = CMIdxSearchItemCategory.ISC_CURRENTPRJ;
				list1 = listPrjExact;
				list2 = listPrjNearMatch;
				list3 = listPrjPartMatch;
			}
			// The point is outside every visible column, which includes the header strip above Y
			// 32, so headers are tested only here. Each header area must match DrawHeader: X is
			// column X + 14 and Y is marginY * 2 = 4. The width is measured with mainFont, which
			// has the same face and size as hdrFont.
			if (list1 == null || list2 == null || list3 == null)
			{
				//search for icon or text of the header
				Graphics graphics;
				//search the header "Map"
				if (_mapVisible)
				{
					graphics = CreateGraphics();
					float width = MeasureText (graphics, _hdrTextMap).Width;
					graphics.Dispose();
					RectangleF rect1 = new RectangleF (rectZoneMap.X+14, marginY*2, width, lineHeight);
					if (rect1.Contains (item))
					{
						resultSIStruct.linePart = CMIdxSearchLinePart.ISP_HDRMAP;
						resultSIStruct.validPart = true;
						return resultSIStruct;
					}
				}

				//search the header "Document"
				if (_docVisible)
				{
					graphics = CreateGraphics();
					float width = MeasureText (graphics, _hdrTextDoc).Width;
					graphics.Dispose();
					RectangleF rect2 = new RectangleF (rectZoneDoc.X+14, marginY*2, width, lineHeight);
					if (rect2.Contains (item))
					{
						resultSIStruct.linePart = CMIdxSearchLinePart.ISP_HDRDOC;
						resultSIStruct.validPart = true;
						return resultSIStruct;
					}
				}

				//search the header "Project"
				if (_prjVisible)
				{
					graphics = CreateGraphics();
					float width = MeasureText (graphics, _hdrTextPrj).Width;
					graphics.Dispose();
					RectangleF rect3 = new RectangleF (rectZonePrj.X+14, marginY*2, width, lineHeight);
					if (rect3.Contains (item))
					{
						resultSIStruct.linePart = CMIdxSearchLinePart.ISP_HDRPRJ;
						resultSIStruct.validPart = true;
						return resultSIStruct;
					}
				}

				return resultSIStruct;//not valid
			}
			// Row index counted from the top of the item area, which starts at marginY + hdrSpace
			// = 32. Each row is lineHeight + lineSpace tall. With lineHeight 14 a row is 19, so
			// world Y 70 gives (70 - 2 - 30) / 19 = 2. The index runs across all three groups of
			// the column.
			lineIndex = (int)( ((item.Y - marginY) - hdrSpace)/ (lineHeight + lineSpace));
			if (lineIndex < 0)  
			{
				// the upper boundary of group 1
				resultSIStruct.group = CMIdxSearchItemGroup.ISG_UNKNOWN;
				resultSIStruct.lineIndex = -1;
			}
			else if (lineIndex < list1.Count)
			{
				// in group 1
				resultSIStruct.group = CMIdxSearchItemGroup.ISG_EXACT;
				resultSIStruct.lineIndex = lineIndex;
				CMIdxSearchItem	tvitem = (CMIdxSearchItem)list1[resultSIStruct.lineIndex];
				if (tvitem.IconRect.Contains(item))
				{
					resultSIStruct.linePart = CMIdxSearchLinePart.ISP_ICON;
				}
				else if (tvitem.TextRect.Contains(item))
				{
					resultSIStruct.linePart = CMIdxSearchLinePart.ISP_TEXT;
				}
				else
				{
					resultSIStruct.linePart = CMIdxSearchLinePart.ISP_UNKNOWN;
				}
			}
			else if (lineIndex < ( list1.Count + list2.Count))
			{
				// in group 2
				resultSIStruct.group = CMIdxSearchItemGroup.ISG_NEARMATCH;
				resultSIStruct.lineIndex = lineIndex - list1.Count ;
				if (resultSIStruct.lineIndex >= 0 &&  resultSIStruct.lineIndex < list2.Count)
				{
					CMIdxSearchItem	tvitem = (CMIdxSearchItem)list2[resultSIStruct.lineIndex];
					if (tvitem.IconRect.Contains(item))
					{
						resultSIStruct.linePart = CMIdxSearchLinePart.ISP_ICON;
					}
					else if (tvitem.TextRect.Contains(item))
					{
						resultSIStruct.linePart = CMIdxSearchLinePart.ISP_TEXT;
					}
					else
					{
						resultSIStruct.linePart = CMIdxSearchLinePart.ISP_UNKNOWN;
					}
				}
				else
				{
					resultSIStruct.linePart = CMIdxSearchLinePart.ISP_UNKNOWN;
				}
			}
			else if (lineIndex < (list1.Count + list2.Count + list3.Count))
			{
				// in group 3
				resultSIStruct.group = CMIdxSearchItemGroup.ISG_PARTMATCH;
				resultSIStruct.lineIndex = lineIndex - list1.Count - list2.Count;
				if (resultSIStruct.lineIndex >= 0 &&  resultSIStruct.lineIndex < list3.Count)
				{
					CMIdxSearchItem	tvitem = (CMIdxSearchItem)list3[resultSIStruct.lineIndex];
					if (tvitem.IconRect.Contains(item))
					{
						resultSIStruct.linePart = CMIdxSearchLinePart.ISP_ICON;
					}
					else if (tvitem.TextRect.Contains(item))
					{
						resultSIStruct.linePart = CMIdxSearchLinePart.ISP_TEXT;
					}
					else
					{
						resultSIStruct.linePart = CMIdxSearchLinePart.ISP_UNKNOWN;
					}
				}
				else
				{
					resultSIStruct.linePart = CMIdxSearchLinePart.ISP_UNKNOWN;
				}
			}
			else
			{
				// the lower boundary of group 1 and 2
				resultSIStruct.group = CMIdxSearchItemGroup.ISG_UNKNOWN;
				resultSIStruct.lineIndex = -1;
			}
			
			// Header hits have already returned with validPart true. An item hit is valid only
			// when it falls on the icon or text rectangle of an existing row. A point past the
			// text or below the last row is not.
			resultSIStruct.validPart =
				(resultSIStruct.category != CMIdxSearchItemCategory.ISC_UNKNOWN &&
				resultSIStruct.group != CMIdxSearchItemGroup.ISG_UNKNOWN &&
				resultSIStruct.lineIndex != -1 &&
				resultSIStruct.linePart != CMIdxSearchLinePart.ISP_UNKNOWN );
			
			return resultSIStruct;
		}

		/// <summary>
		/// Get specified ArrayList according category and group value
		/// </summary>
		/// <param name="category"></param>
		/// <param name="group"></param>
		/// <returns></returns>
		private ArrayList GetListData (CMIdxSearchItemCategory	category,
										CMIdxSearchItemGroup	group)
		{
			ArrayList returnValue = null;
			// Returns null for an unknown category or group, and every caller treats null as
			// nothing to do.
			if (category == CMIdxSearchItemCategory.ISC_UNKNOWN ||
				group == CMIdxSearchItemGroup.ISG_UNKNOWN)
				return returnValue;

			if (category == CMIdxSearchItemCategory.ISC_CURRENTMAP)
			{
				switch (group)
				{
					case CMIdxSearchItemGroup.ISG_EXACT:
						returnValue = listMapExact;
						break;
					case CMIdxSearchItemGroup.ISG_NEARMATCH:
						returnValue = listMapNearMatch;
						break;
					case CMIdxSearchItemGroup.ISG_PARTMATCH:
						returnValue = listMapPartMatch;
						break;
				}
			}
			else if (category == CMIdxSearchItemCategory.ISC_CURRENTDOC)
			{
				switch (group)
				{
					case CMIdxSearchItemGroup.ISG_EXACT:
						returnValue = listDocExact;
						break;
					case CMIdxSearchItemGroup.ISG_NEARMATCH:
						returnValue = listDocNearMatch;
						break;
					case CMIdxSearchItemGroup.ISG_PARTMATCH:
						returnValue = listDocPartMatch;
						break;
				}
			}
			else if (category == CMIdxSearchItemCategory.ISC_CURRENTPRJ)
			{
				switch (group)
				{
					case CMIdxSearchItemGroup.ISG_EXACT:
						returnValue = listPrjExact;
						break;
					case CMIdxSearchItemGroup.ISG_NEARMATCH:
						returnValue = listPrjNearMatch;
						break;
					case CMIdxSearchItemGroup.ISG_PARTMATCH:
						returnValue = listPrjPartMatch;
						break;
				}
			}
			return returnValue;
		
			
		}

		/// <summary>
		/// Marks the rectangle of the item but not draw it.
		/// </summary>
		/// <param name="category"></param>
		/// <param name="group"></param>
		/// <param name="index"></param>
		public void InvalidateItem(CMIdxSearchItemCategory	category,
									CMIdxSearchItemGroup	group,
									int						index)
		{
			ArrayList list = GetListData (category, group);
			if (list == null)
				return;
			if (index < 0 || index >= list.Count)
				return;

				CMIdxSearchItem item = (CMIdxSearchItem)list[index];
				PointF pointf = WorldToPageCoordinates(item.Rect.Location);
				RectangleF rectf = new RectangleF(pointf, item.Rect.Size);
				// The invalidated area grows by one pixel above and below the item.
				rectf.Inflate(0,1);
				Invalidate(ToRectangle(rectf));

		}

		/// <summary>
		/// Marks all the items after the one specified as to be redrawn.
		/// </summary>
		/// <param name="category"></param>
		/// <param name="group"></param>
		/// <param name="index"></param>
		public void InvalidateAfterItem (CMIdxSearchItemCategory	category,
										CMIdxSearchItemGroup		group,
										int							index)
		{
			ArrayList list = GetListData (category, group);
			if (list == null)
				return;
			if (index < 0 || index >= list.Count)
				return;

			
				CMIdxSearchItem item = (CMIdxSearchItem)list[index];
				PointF pointf = WorldToPageCoordinates(item.Rect.Location);
				RectangleF rectf = new RectangleF(pointf, ClientSize);
				rectf.Width -= pointf.X;
				rectf.Height -= pointf.Y;
				Invalidate(ToRectangle(rectf));


		}

		/// <summary>
		/// Add item at the last.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="redraw">whether to redraw the control by this method Invalidate</param>
		/// <returns>the index of this new item</returns>
		public int  AddItem(CMIdxSearchItem item, bool redraw)
		{
			// Returns -1 when the item is null or its category or group has no list.
			if (item == null)
				return -1;

			ArrayList list = GetListData (item.Category, item.Group);
			if (list == null)
				return -1;

			int index = list.Add(item);

			ReCalcDocSize();

			MeasureItem(item.Category, item.Group, index);

			if (redraw)
				InvalidateItem(item.Category, item.Group, list.Count - 1);
			return index;
		}

		/// <summary>
		/// Insert item
		/// </summary>
		/// <param name="index">index of the position inserted</param>
		/// <param name="item"></param>
		/// <param name="redraw">whether to redraw the control by this method Invalidate</param>
		public void InsertItem(int index, CMIdxSearchItem item, bool redraw) 
		{
			if (item == null)
				return;
			
			ArrayList list = GetListData (item.Category, item.Group);
			if (list == null)
				return;

			// Only an existing position is accepted. An index equal to Count is rejected, so
			// appending goes through AddItem.
			if (index < 0 || index >= list.Count)
				return;

			list.Insert(index, item);

			ReCalcDocSize();

			MeasureItem(item.Category, item.Group, index);

			if (redraw)
				InvalidateAfterItem(item.Category, item.Group, index);
		}

		/// <summary>
		/// Delete an item.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="redraw">whether to redraw the control by this method Invalidate</param>
		public void DeleteItem(CMIdxSearchItem item, bool redraw)
		{
			if (item == null)
				return;

			ArrayList list = GetListData (item.Category, item.Group);
			if (list == null)
				return;

			if (!list.Contains(item))
				return;

			int index = list.IndexOf(item);
			if (index == -1)
				return;
			DeleteItemAt(item.Category, item.Group, index, redraw);
		}

		/// <summary>
		/// Delete an item.
		/// </summary>
		/// <param name="index">the index of the item</param>
		/// <param name="redraw">whether to redraw the control by this method Invalidate</param>
		public void DeleteItemAt(CMIdxSearchItemCategory		category, 
									CMIdxSearchItemGroup		group,
									int							index,
									bool						redraw)
		{
			ArrayList list = GetListData (category, group);
			if (list == null)
				return;

			if (index < 0 || index >= list.Count)
				return;
			
			list.RemoveAt(index);

			ReCalcDocSize();

			// Removing an item moves the later items of the group up one row, so each is
			// re-measured from the removed index on.
			for (int i = index; i < list.Count; i++)
			{
				MeasureItem(category, group, i);
			}

			if (redraw)
				InvalidateAfterItem(category, group, index - 1);

		}

		/// <summary>
		/// Delete all the item in certain group.
		/// </summary>
		/// <param name="redraw">whether to redraw the control by this method Invalidate</param>
		public void DeleteAllItems (CMIdxSearchItemCategory		category,
									CMIdxSearchItemGroup		group,
									bool						redraw)
		{
			ArrayList list = GetListData (category, group);
			if (list == null)
				return;
			list.Clear();

			ReCalcDocSize();

			if (redraw)
				Invalidate();
		}

		public void DeleteAllItems(bool redraw)
		{
			ArrayList list;
			list = GetListData (CMIdxSearchItemCategory.ISC_CURRENTMAP,
									CMIdxSearchItemGroup.ISG_EXACT);
			if (list != null)
				list.Clear();

			list = GetListData (CMIdxSearchItemCategory.ISC_CURRENTMAP,
									CMIdxSearchItemGroup.ISG_NEARMATCH);
			if (list != null)
				list.Clear();

			list = GetListData (CMIdxSearchItemCategory.ISC_CURRENTMAP,
									CMIdxSearchItemGroup.ISG_PARTMATCH);
			if (list != null)
				list.Clear();

			list = GetListData (CMIdxSearchItemCategory.ISC_CURRENTDOC,
									CMIdxSearchItemGroup.ISG_EXACT);
			if (list != null)
				list.Clear();

			list = GetListData (CMIdxSearchItemCategory.ISC_CURRENTDOC,
									CMIdxSearchItemGroup.ISG_NEARMATCH);
			if (list != null)
				list.Clear();

			list = GetListData (CMIdxSearchItemCategory.ISC_CURRENTDOC,
									CMIdxSearchItemGroup.ISG_PARTMATCH);
			if (list != null)
				list.Clear();

			list = GetListData (CMIdxSearchItemCategory.ISC_CURRENTPRJ,
									CMIdxSearchItemGroup.ISG_EXACT);
			if (list != null)
				list.Clear();

			list = GetListData (CMIdxSearchItemCategory.ISC_CURRENTPRJ,
									CMIdxSearchItemGroup.ISG_NEARMATCH);
			if (list != null)
				list.Clear();

			list = GetListData (CMIdxSearchItemCategory.ISC_CURRENTPRJ,
									CMIdxSearchItemGroup.ISG_PARTMATCH);
			if (list != null)
				list.Clear();

			ReCalcDocSize();
			if (redraw)
				Invalidate();
		}
		/// <summary>
		/// Used to retrive item from the control.
		/// </summary>
		/// <param name="index">the index of the item</param>
		public CMIdxSearchItem GetItem(CMIdxSearchItemCategory category, 
									CMIdxSearchItemGroup group,
									int index)
		{
			CMIdxSearchItem	item = null;
			ArrayList list = GetListData (category, group);
			if (list == null)
				return item;

			if (index < 0 || index >= list.Count)
				return null;

			item = (CMIdxSearchItem)list[index];
			return item;
		}
		/// <summary>
		/// Get the item's index value of a list contains this item.  If not, return "-1".
		/// </summary>
		/// <param name="item">A CMIdxSearchItem instance</param>
		/// <returns>the index</returns>
		public int GetItemIndex(CMIdxSearchItem item)
		{
			ArrayList list; 
			// The item must not be null. The match is by reference, and the first occurrence wins.
			list = GetListData (item.Category, item.Group);
			if (list == null)
				return -1;

			int resultValue = -1;
			for (int i=0; i<list.Count; i++)
				if (item == (CMIdxSearchItem)list[i])
				{
					resultValue = i;
					break;
				}
			return resultValue;
		}
		/// <summary>
		/// While the image or text are changed, this method will be called to refresh the certain
		/// item's display.
		/// </summary>
		/// <param name="index">
		/// the index of the item
		/// </param>
		public void RefreshItemChange(CMIdxSearchItemCategory category, 
			CMIdxSearchItemGroup group,
			int index)
		{
			ArrayList list; 
			list = GetListData (category, group);
			if (list == null)
				return;

			if (index < 0 || index >= list.Count)
				return;


			// Update placement for item
			MeasureItem(category, group, index);

			CMIdxSearchItem item = (CMIdxSearchItem)list[index];


			ReCalcDocSize();


			InvalidateItem(category, group, index);

			return;
		}
		/// <summary>
		/// Measure the width of a wildcard char.
		/// </summary>
		/// <returns>the width of a wildcard char</returns>
		private float MeasureCharWidth()
		{
			Graphics graphics = CreateGraphics();

			RectangleF bounds = new RectangleF(0f, 0f, 0f, 0f);
			CharacterRange[] ranges = new CharacterRange[1];
			ranges[0] = new CharacterRange(1,1);
			StringFormat charFormat = (StringFormat)(stringFormat.Clone());

			// Measuring only the middle character of "ABC" through a character range keeps out the
			// padding GDI+ adds at both ends of a measured string, leaving the width of one
			// character.
			SizeF textSize = graphics.MeasureString("ABC", mainFont);
			RectangleF exLayoutRect = new RectangleF(0,0,textSize.Width,textSize.Height);

			charFormat.SetMeasurableCharacterRanges(ranges);
			Region[] charWidth = graphics.MeasureCharacterRanges("ABC", mainFont, exLayoutRect, charFormat);
			bounds = charWidth[0].GetBounds(graphics);

			//return width of a wildcard
			return bounds.Width;
		}

		/// <summary>
		/// Measure text width of a certain string.
		/// </summary>
		/// <param name="text">the text string</param>
		/// <returns>width of the text string</returns>
		private RectangleF MeasureText(Graphics		graphics,
			string		text)
		{
			RectangleF bounds = new RectangleF(0f, 0f, 0f, 0f);
			CharacterRange[] ranges = new CharacterRange[1];
			// The range covers the whole string, and the result is the tight bounds of its glyphs.
			// Measurement always uses mainFont, whatever font the text is later drawn with.
			ranges[0] = new CharacterRange(0,text.Length);
			StringFormat charFormat = (StringFormat)(stringFormat.Clone());

			SizeF textSize = graphics.MeasureString(text, mainFont);
			RectangleF exLayoutRect = new RectangleF(0,0,textSize.Width,textSize.Height);

			charFormat.SetMeasurableCharacterRanges(ranges);
			Region[] charWidth = graphics.MeasureCharacterRanges(text, mainFont, exLayoutRect, charFormat);
			bounds = charWidth[0].GetBounds(graphics);

			//return width of the text string
			return bounds;
		}

		/// <summary>
		/// Set the string format used for measurement of level indentation.
		/// </summary>
		private void SetStringFormat()
		{
			Graphics graphics = CreateGraphics();

			float normalCharWidth = MeasureCharWidth();

			//record the character width
			spaceWidth = normalCharWidth;

			//It was important to to have the NoClip option for the string format of an item
			//so we are not clipping the text not fitting in the textRectangle.
			stringFormat.FormatFlags = StringFormatFlags.NoClip;

			// Twenty tab stops from offset 0, each four character widths apart. With a character
			// width of 7, tabs fall every 28 px.
			float tabStop = 0f;
			float[] tabStops = new float[20];
			for (int i=0; i<tabStops.GetLength(0); i++)
				tabStops[i] = normalCharWidth * 4;

			stringFormat.SetTabStops(tabStop, tabStops);

			return;
		}
		/// <summary>
		/// For moving an item, or move up, or down.
		/// </summary>
		/// <param name="up">true to move it upward; otherwise false</param>
		private void MoveItem(CMIdxSearchItemCategory		category,
			CMIdxSearchItemGroup		group, 
			int							index, 
			bool						up)
		{
			ArrayList list; 
			list = GetListData (category, group);
			if (list == null)
				return;

			if (index < 0 || index >= list.Count)
				return;

			CMIdxSearchItem item = (CMIdxSearchItem)list[index];

			float offset = (up) ? - (lineHeight + lineSpace) : (lineHeight + lineSpace);

			// Move the four rects
			item.IconRect.Offset(0, offset);
			item.TextRect.Offset(0, offset);
			item.ExtRect.Offset(0, offset);
			item.Rect.Offset(0, offset);
		}

		/// <summary>
		/// Measure an item.
		/// </summary>
		/// <param name="index">the index of the item</param>
		private void MeasureItem(CMIdxSearchItemCategory	category,
			CMIdxSearchItemGroup	group,
			int					index)
		{
			ArrayList list; 
			list = GetListData (category, group);
			if (list == null)
				return;

			if (index < 0 || index >= list.Count)
				return;

			CMIdxSearchItem item = (CMIdxSearchItem)list[index];

			RectangleF zoneRect = new RectangleF(0,0,0,0);

			if (category == CMIdxSearchItemCategory.ISC_CURRENTMAP)
				zoneRect = rectZoneMap;
			else if (category == CMIdxSearchItemCategory.ISC_CURRENTDOC)
				zoneRect = rectZoneDoc;
			else if (category == CMIdxSearchItemCategory.ISC_CURRENTPRJ)
				zoneRect = rectZonePrj;

			float lineOffset = 0;
			int locationOffset;

			// Groups stack in one column: exact rows first, then near, then partial. With 3 exact
			// and 2 near items, partial item 0 lands on row 5. Changing the count of an earlier
			// group moves every later group.
			if (group == CMIdxSearchItemGroup.ISG_EXACT)
				lineOffset = index * (lineHeight + lineSpace);
			else if (group == CMIdxSearchItemGroup.ISG_NEARMATCH) 
			{
				locationOffset = 0;
				ArrayList list1;
				list1 = GetListData (category, CMIdxSearchItemGroup.ISG_EXACT);
				if (list1 != null)
					locationOffset = list1.Count;
				lineOffset = (index + locationOffset ) * (lineHeight + lineSpace);
			}
			else if (group == CMIdxSearchItemGroup.ISG_PARTMATCH)
			{
				locationOffset = 0;
				ArrayList list2;
				list2 = GetListData (category, CMIdxSearchItemGroup.ISG_EXACT);
				if (list2 != null)
					locationOffset = list2.Count;
				list2 = GetListData (category, CMIdxSearchItemGroup.ISG_NEARMATCH);
				if (list2 != null)
					locationOffset = locationOffset + list2.Count;

				lineOffset = (index + locationOffset ) * (lineHeight + lineSpace);
			}
			item.IconRect =	new RectangleF(zoneRect.X,
				zoneRect.Y +lineOffset,
				contentLeftMargin,
				lineHeight);


			Graphics graphics = CreateGraphics();
			float wid = 0;

			if (_MainTextWidth == 0)
			{
				if (item.ItemText.Length > 0)
				{
					RectangleF bound = MeasureText(graphics, item.ItemText);
					wid = bound.Width; 
				}
				item.TextRect = new RectangleF (item.IconRect.X + item.IconRect.Width + 4,
												zoneRect.Y + lineOffset,
												wid,
												lineHeight);

			}
			else
			{
				item.TextRect = new RectangleF (item.IconRect.X + item.IconRect.Width + 4,
					zoneRect.Y + lineOffset,
					_MainTextWidth,
					lineHeight);
			}
			wid = MeasureText(graphics, item.ExtText).Width;
			item.ExtRect = new RectangleF (item.TextRect.X + item.TextRect.Width+ 2,
											zoneRect.Y + lineOffset,
											wid,
											lineHeight);
			item.Rect = new RectangleF(	item.IconRect.X,
										item.IconRect.Y,
										item.IconRect.Width + item.TextRect.Width + item.ExtRect.Width + 4,
										lineHeight);
			graphics.Dispose();

		}

		public void ResetFormat ()
		{
			// The format is set only once. It is reached from Paint, where the window handle
			// exists for CreateGraphics.
			if (formatted)
				return;
			
			SetStringFormat();
			formatted = true;
		}

		#endregion

		#region callback functions
		protected override void WndProc (ref Message msg)
		{
			// Default handling runs first: under Mono an invalidation made while the non-client
			// area paints leaves the control never painted again.
			base.WndProc (ref msg);
			switch (msg.Msg) 
			{
				// Every non-client repaint also invalidates the whole client area after default
				// handling runs.
				case (int) 0x0085: //NCPaint
					this.Invalidate();
					
					break;
				
			}
		}
		/// <summary>
		/// Paint Handler.
		/// </summary>
		private void CMSearchCtrl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics graph = e.Graphics;
			ResetFormat ();

			//scroll position
			int XAutoScroll;
			int YAutoScroll;
			Point position = AutoScrollPosition;
			XAutoScroll = position.X;
			YAutoScroll = position.Y;

			// Shifting the graphics by AutoScrollPosition lets items be drawn at their world
			// rectangles, the same coordinates LineHitTest gets from PageToWorldCoordinates.
			graph.TranslateTransform((float)XAutoScroll, (float)YAutoScroll);

			//draw divider lines
			DrawDividerLines(graph);
			//draw header string
			DrawHeader (graph);

			//draw maps symbols
			if (_mapVisible)
				DrawCategory (graph, CMIdxSearchItemCategory.ISC_CURRENTMAP);
			
			//draw document symbols
			if (_docVisible)
				DrawCategory (graph, CMIdxSearchItemCategory.ISC_CURRENTDOC);

			//draw project symbols
			if (_prjVisible)
				DrawCategory (graph, CMIdxSearchItemCategory.ISC_CURRENTPRJ);
		}
		/// <summary>
		/// Draw symbols of zones
		/// </summary>
		/// <param name="graph"></param>
		/// <param name="category"></param>
		private void DrawCategory (Graphics			graph, 
									CMIdxSearchItemCategory	category)
		{
			DrawGroup (graph, category, CMIdxSearchItemGroup.ISG_EXACT);
			DrawGroup (graph, category, CMIdxSearchItemGroup.ISG_NEARMATCH);
			DrawGroup (graph, category, CMIdxSearchItemGroup.ISG_PARTMATCH);
		}

		/// <summary>
		/// Paint passes only known categories and groups here, so GetListData returns a list.
		/// </summary>
		private void DrawGroup (Graphics			graph, 
									CMIdxSearchItemCategory	category,
									CMIdxSearchItemGroup	group)
		{

			ArrayList list = GetListData (category, group);

			for (int i = 0; i < list.Count; i++)
			{
				CMIdxSearchItem item = (CMIdxSearchItem)list[i];
				// Every paint re-measures each item, so positions follow the current zones and
				// group counts even where an add, insert or delete measured only some items.
				MeasureItem(category, group, i);

				PointF iconLocation = item.IconRect.Location;
				// The icon is drawn 4 px right and 3 px down inside its 10 px area, and DrawIcon
				// adds 2 more in Y.
				iconLocation.Y += 3;
				iconLocation.X += 4;
				DrawIcon(graph, iconLocation, item.image);

				Brush	brush;
				if (group == CMIdxSearchItemGroup.ISG_EXACT)
					brush = exactBrush;
				else if (group == CMIdxSearchItemGroup.ISG_NEARMATCH)
					brush = nearBrush;
				else brush = mainBrush;

				//draw selected item
				if (item != null && item.Selected)
				{
					Rectangle rect = new Rectangle ((int)item.TextRect.X, (int)item.TextRect.Y + 2,
						(int)item.TextRect.Width + 3, (int)item.TextRect.Height - 2);
					graph.FillRectangle (Brushes.Snow, rect);
					graph.DrawRectangle (Pens.DarkRed, rect);
				}
				// With a fixed MainTextWidth the text is laid out inside TextRect. Otherwise it is
				// drawn from its location with no width limit.
				if (_MainTextWidth > 0)
				{
					graph.DrawString(item.ItemText,
						mainFont,
						brush,
						item.TextRect,
						stringFormat);
				}
				else
				{
					graph.DrawString(item.ItemText,
						mainFont,
						brush,
						item.TextRect.Location,
						stringFormat);
				}

				graph.DrawString(item.ExtText,
					extFont,
					extBrush,
					item.ExtRect.Location,
					stringFormat);
			}

		}
		
		/// <summary>
		/// Draw icon
		/// </summary>
		/// <param name="g"></param>
		/// <param name="point"></param>
		/// <param name="img"></param>
		private void DrawIcon(Graphics g, PointF point, Image img)
		{
			if (img != null)
			{
				g.DrawImage(img, point.X, point.Y + 2);
			}
		}

		/// <summary>
		/// Draw divider lines.
		/// </summary>
		/// <param name="graph"></param>
		private void DrawDividerLines (Graphics graph)
		{
			// Divider positions depend only on how many columns are visible. This works because
			// visible columns are packed from the left, giving lines at X 154 and 308. Each line
			// fades from white to dark gray at mid-height and back, with a 2 px tick at the
			// middle.
			int height = ClientRectangle.Height/2;
			Brush	lineBrush = null;
			int zoneNumber = 0;

			if (_mapVisible)
				zoneNumber ++;
			if (_docVisible)
				zoneNumber ++;
			if (_prjVisible)
				zoneNumber ++;

			int offsetX1 = 0;			//by this divider is visible
			int offsetX2 = 0;			// by this divider is visible

				int control_width = 151 + 3;
				offsetX1 = ClientRectangle.X + (int)marginX + control_width;
			offsetX2 = ClientRectangle.X + (int)marginX + control_width * 2;
			if (zoneNumber >= 2)
			{
				//draw the left design line
			
				lineBrush = new System.Drawing.Drawing2D.LinearGradientBrush
					(new PointF(offsetX1-(int)marginX,0), 
					new PointF(offsetX1-(int)marginX,height), 
					Color.White,
					Color.DarkGray);
				graph.DrawLine (new Pen(lineBrush), offsetX1-(int)marginX, 0, offsetX1-(int)marginX, height);
				
				lineBrush = new System.Drawing.Drawing2D.LinearGradientBrush
					(new PointF(offsetX1-(int)marginX,(float)height), 
					new PointF(offsetX1-(int)marginX,(float)ClientRectangle.Height), 
					Color.DarkGray,
					Color.White);
				graph.DrawLine (new Pen(lineBrush), offsetX1-(int)marginX, height, offsetX1-(int)marginX, ClientRectangle.Height);
				
				//draw the coordinate line 
				graph.DrawLine (Pens.DarkGray, 
					offsetX1-(int)marginX,height-1,
					offsetX1-(int)marginX,height+1);
			}

			if (zoneNumber >= 3)
			{
				//draw the left design line
			
				lineBrush = new System.Drawing.Drawing2D.LinearGradientBrush
					(new Point(offsetX2-(int)marginX,0), 
					new Point(offsetX2-(int)marginX,height), 
					Color.White,
					Color.DarkGray);
				graph.DrawLine (new Pen(lineBrush), offsetX2-(int)marginX, 0, offsetX2-(int)marginX, height);
				
				lineBrush = new System.Drawing.Drawing2D.LinearGradientBrush
					(new Point(offsetX2-(int)marginX,height), 
					new Point(offsetX2-(int)marginX,ClientRectangle.Height), 
					Color.DarkGray,
					Color.White);
				graph.DrawLine (new Pen(lineBrush), offsetX2-(int)marginX, height, offsetX2-(int)marginX, ClientRectangle.Height);
				
				//draw the coordinate line 
				graph.DrawLine (Pens.DarkGray, 
					offsetX2-(int)marginX,height-1,
					offsetX2-(int)marginX,height+1);
			}


			
		}
		/// <summary>
		/// Draw header text
		/// </summary>
		/// <param name="graph"></param>
		private void DrawHeader (Graphics graph)
		{
			if (_mapVisible)
				graph.DrawString (_hdrTextMap,
				hdrFont,
				hdrBrush,
				rectZoneMap.X+14,
				marginY*2,
				stringFormat);

			if (_docVisible)
				graph.DrawString (_hdrTextDoc,
				hdrFont,
				hdrBrush,
				rectZoneDoc.X+14,
				marginY*2,
				stringFormat);
			if (_prjVisible)
				graph.DrawString (_hdrTextPrj,
				hdrFont,
				hdrBrush,
				rectZonePrj.X+14,
				marginY*2,
				stringFormat);

		}

		/// <summary>
		/// Restrict/limit line click.
		/// </summary>
		private void CMSearchCtrl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			CMIdxSearchPosition searchPosition = LineHitTest(e.Location);
			// A click on anything but an item part or a header closes the project chooser, so
			// selPrjFrm must be set before the first click.
			if (!searchPosition.validPart)
			{
				selPrjFrm.Hide ();
				return;
			}

			// select project
			if (searchPosition.linePart == CMIdxSearchLinePart.ISP_HDRPRJ)
			{
				// The chooser opens just below the project header, at header X + 14 and Y 4 +
				// lineHeight, converted from client to screen coordinates. A second click on the
				// header hides it.
				Point newLocation = new Point(((int)rectZonePrj.X+14),((int)marginY*2+(int)lineHeight));
				Win32API.ClientToScreen (Handle, ref newLocation);
				selPrjFrm.StartPosition = FormStartPosition.Manual;
				selPrjFrm.Location = newLocation;
				if (!selPrjFrm.Visible)
				{

					selPrjFrm.Show(this);
				}
				else
					selPrjFrm.Hide();
				return;
			}

			selPrjFrm.Hide ();
			ArrayList list = GetListData (searchPosition.category,
				searchPosition.group);
			if (list == null)
				return;

			CMIdxSearchItem item = null;


			if (list != null && searchPosition.lineIndex >= 0 && searchPosition.lineIndex < list.Count)
				item = (CMIdxSearchItem)list[searchPosition.lineIndex];

			if (item == null)
				return;

			CMIdxSearchItem lastItem = null;
			//Get the last selected item
			if (item != selectedItem)
				lastItem = selectedItem;
			if (item.Selected)
			{
				//reverse highlight status of current item
				item.Selected = false;
				selectedItem = null;
			}
			else
			{
				item.Selected = true;
				selectedItem = item;
				if (lastItem != null)
					lastItem.Selected = false;
			}

			//redraw the highlight
			if (lastItem != null)
				InvalidateItem(lastItem.Category,
					lastItem.Group,
					GetItemIndex(lastItem));
			InvalidateItem(searchPosition.category,
				searchPosition.group,
				searchPosition.lineIndex);

			// callback, return the select item if it exist.
			if (itemClicked !=null)
				itemClicked(item, e);
		}

		/// <summary>
		/// Restrict/limit the line part mouse move. also, convert screen coordinates to client coordinates.
		/// </summary>
		private void CMSearchCtrl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//set the default cursor
			Cursor = Cursors.Default;
			CMIdxSearchPosition searchPosition = LineHitTest(e.Location);
			if (! searchPosition.validPart)
			{
				// all invalid area, close current tool tip, clear info
				toolTip1.Hide(this);
				// Tip state is cleared so the next hover over any item or header counts as a new
				// position.
				TipAtLine = -1;
				TipAtPart = CMIdxSearchLinePart.ISP_UNKNOWN;
				return;
			}

			ArrayList list = GetListData (searchPosition.category,
				searchPosition.group);
			if (list == null && 
				(searchPosition.linePart != CMIdxSearchLinePart.ISP_HDRMAP) &&
				(searchPosition.linePart != CMIdxSearchLinePart.ISP_HDRDOC) &&
				(searchPosition.linePart != CMIdxSearchLinePart.ISP_HDRPRJ) )
			{
				toolTip1.Hide(this);
				TipAtLine = -1;
				TipAtPart = CMIdxSearchLinePart.ISP_UNKNOWN;
				return;
			}

			CMIdxSearchItem item = null;
			if (list != null && searchPosition.lineIndex >= 0 && searchPosition.lineIndex < list.Count)
				item = (CMIdxSearchItem)list[searchPosition.lineIndex];

			// Displayed if exist, tip data is transfered in the client/control coordinates values.
			Point hoverTip;
			// No item under the pointer means a header is being hovered.
			if (item == null)
			{
				// its header, using the header rectangle
				hoverTip = new Point((int)(rectZonePrj.X+14), (int) (marginY*2 + lineHeight));
				PointF itemTip = WorldToPageCoordinates(ToPointF(hoverTip));
			}
			else
			{
				hoverTip = new Point(e.X + 15, (int)item.IconRect.Location.Y+(int)lineHeight+10);
				PointF itemTip = WorldToPageCoordinates(ToPointF(hoverTip));
			}

			switch (searchPosition.linePart)
			{
				case CMIdxSearchLinePart.ISP_ICON:
					if ((item == null) || (item.image == null))
					{
						return;
					}
					if ((searchPosition.lineIndex != TipAtLine) ||
						(searchPosition.linePart != TipAtPart))
					{
						TipAtLine = searchPosition.lineIndex;
						TipAtPart = searchPosition.linePart;
					}
					break;

				case CMIdxSearchLinePart.ISP_TEXT:
					// The hand cursor marks item text and the project header as clickable.
					// Everything else keeps the default cursor set on entry.
					this.Cursor = Cursors.Hand;
					if (item == null)
					{
						return;
					}
					if ((searchPosition.lineIndex != TipAtLine) ||(searchPosition.linePart != TipAtPart))
					{
						if (item.ItemTip.Length > 0)
						{
							TipAtLine = searchPosition.lineIndex;
							TipAtPart = searchPosition.linePart;
						}
					}
					break;

				case CMIdxSearchLinePart.ISP_HDRMAP:
					if (searchPosition.lineIndex != ISP_HDRMAP_LINEINDEX)
					{
						TipAtLine = ISP_HDRMAP_LINEINDEX;
						TipAtPart = CMIdxSearchLinePart.ISP_UNKNOWN;
					}
					break;

				case CMIdxSearchLinePart.ISP_HDRDOC:
					if (searchPosition.lineIndex != ISP_HDRDOC_LINEINDEX)
					{
						TipAtLine = ISP_HDRDOC_LINEINDEX;
						TipAtPart = CMIdxSearchLinePart.ISP_UNKNOWN;
					}
					break;

				case CMIdxSearchLinePart.ISP_HDRPRJ:
					this.Cursor = Cursors.Hand;
					if (searchPosition.lineIndex != ISP_HDRPRJ_LINEINDEX)
					{
						TipAtLine = ISP_HDRPRJ_LINEINDEX;
						TipAtPart = CMIdxSearchLinePart.ISP_UNKNOWN;
					}
					break;

				default:
					TipAtLine = -1;
					TipAtPart = CMIdxSearchLinePart.ISP_UNKNOWN;
					break;
			}
		}
		/// <summary>
		/// Enter the control.
		/// </summary>
		private void CMSearchCtrl_MouseEnter(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Mouse leave the control.
		/// </summary>
		private void CMSearchCtrl_MouseLeave(object sender, System.EventArgs e)
		{
		}

		#endregion



		/// <summary>
		///  Dispose while control is destroying.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		///  Initialization of the designer components.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(components);
			this.SuspendLayout();
			//
			// CMSearchCtrl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Name = "CMSearchCtrl";
			this.Size = new System.Drawing.Size(148, 148);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CMSearchCtrl_MouseMove);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.CMSearchCtrl_MouseClick);
			this.MouseEnter += new System.EventHandler(this.CMSearchCtrl_MouseEnter);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.CMSearchCtrl_Paint);
			this.MouseLeave += new System.EventHandler(this.CMSearchCtrl_MouseLeave);
			this.ResumeLayout(false);

		}
		#endregion
	}



}
