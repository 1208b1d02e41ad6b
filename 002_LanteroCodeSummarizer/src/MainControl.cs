using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using BraraVan;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// The control of the tool window: the mapped file's name and the zoom and marker switches at
	/// the top, the map with its focal point, and the list below it.
	/// </summary>
	public partial class MainControl : UserControl, IVsTextViewEvents
	{
		public Hashtable theProjectTable;

		private CodeSummarizer thePackage;
		// The mapped file, and the one the view shows (they differ while a large file parses).
		internal CodeFile theCodeFile;
		private CodeFile shownFile;
		internal CodeView theCodeView;
		// One CodeFile per mapped path; the parsers share the tag table.
		internal Hashtable theCodeFiles = new Hashtable();
		private Hashtable theCodeTags = new Hashtable();

		internal CMScrollableControl mapControl;
		internal CMFocalPoint focalPoint;
		private CMActiveLabel fileLabel;
		internal NumericUpDown fontZoom;
		private NumericUpDown elementZoom;
		private CheckBox curSelMarkersBox;
		private CheckBox searchMarkersBox;
		internal CMListCtrl listCtrl;
		private ToolTip mapToolTip = new ToolTip();
		// The list showing, and the line or file each of its entries points to.
		private enum ListKind { None, OpenDocuments, Favorites, Functions, Markers, Collection }
		private ListKind showingList = ListKind.None;
		private Hashtable listTargets = new Hashtable();
		private bool bUpdatingControls;
		private bool bMovingFocalPoint;

		private IConnectionPoint viewConnectionPoint;
		private uint viewConnectionCookie;

		public MainControl()
		{
			// The map: the focal point in a strip at its left, the map; the map puts its
			// character scroll bar below itself.
			Panel mapPanel = new Panel();
			mapPanel.Dock = DockStyle.Fill;
			mapControl = new CMScrollableControl();
			mapControl.Dock = DockStyle.Fill;
			mapControl.BackColor = Color.White;
			mapControl.Paint += new PaintEventHandler(OnMap_Paint);
			mapControl.MouseDown += new MouseEventHandler(OnMap_MouseDown);
			mapControl.MouseMove += new MouseEventHandler(OnMap_MouseMove);
			mapControl.MouseUp += new MouseEventHandler(OnMap_MouseUp);
			mapControl.KeyDown += new KeyEventHandler(OnMap_KeyDown);
			mapPanel.Controls.Add(mapControl);
			Panel focalPanel = new Panel();
			focalPanel.Dock = DockStyle.Left;
			focalPanel.Width = 12;
			focalPanel.Resize += new EventHandler(OnFocalPanel_Resize);
			focalPoint = new CMFocalPoint();
			focalPoint.Left = 1;
			focalPoint.Top = new ViewProperty().focalPosition;
			focalPoint.PositionChanged += new PositionChangedHandler(OnFocalPoint_PositionChanged);
			focalPanel.Controls.Add(focalPoint);
			mapPanel.Controls.Add(focalPanel);

			listCtrl = new CMListCtrl();
			listCtrl.Dock = DockStyle.Bottom;
			listCtrl.Height = 140;
			listCtrl.MouseClick += new MouseEventHandler(OnList_MouseClick);
			Splitter splitter = new Splitter();
			splitter.Dock = DockStyle.Bottom;

			// The file name, text size, detail level and the marker switches.
			FlowLayoutPanel toolPanel = new FlowLayoutPanel();
			toolPanel.Dock = DockStyle.Top;
			toolPanel.AutoSize = true;
			fileLabel = new CMActiveLabel();
			fileLabel.Margin = new Padding(3, 6, 3, 3);
			fileLabel.LabelClicked += new LabelClickedHandler(OnFileLabel_Clicked);
			fontZoom = AddZoomControl(toolPanel, "Text", 1, 20, 1);
			fontZoom.ValueChanged += new EventHandler(OnFontZoom_ValueChanged);
			elementZoom = AddZoomControl(toolPanel, "Detail", 1, 10, 10);
			elementZoom.ValueChanged += new EventHandler(OnElementZoom_ValueChanged);
			curSelMarkersBox = AddSwitch(toolPanel, "Selection");
			searchMarkersBox = AddSwitch(toolPanel, "Search");
			toolPanel.Controls.Add(fileLabel);

			Controls.Add(mapPanel);
			Controls.Add(splitter);
			Controls.Add(listCtrl);
			Controls.Add(toolPanel);

			// The view starts on an empty file, so it draws nothing until a file is mapped.
			theCodeView = new CodeView(new CodeFile(theCodeTags));
			theCodeView.SetControl(mapControl, focalPoint);
			LineMarkerTimer.Interval = 200;
			LineMarkerTimer.Tick += new EventHandler(OnLineMarkerTimer_Tick);

			InitSearch();
		}

		// The search box and its popup (MainControl.Search.cs).
		partial void InitSearch();
		public Timer LineMarkerTimer = new Timer();

		private NumericUpDown AddZoomControl(FlowLayoutPanel panel, string text, int min, int max, int value)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.Margin = new Padding(3, 6, 0, 3);
			NumericUpDown zoom = new NumericUpDown();
			zoom.Minimum = min;
			zoom.Maximum = max;
			zoom.Value = value;
			zoom.Width = 40;
			panel.Controls.Add(label);
			panel.Controls.Add(zoom);
			return zoom;
		}

		private CheckBox AddSwitch(FlowLayoutPanel panel, string text)
		{
			CheckBox box = new CheckBox();
			box.Text = text;
			box.AutoSize = true;
			box.Checked = true;
			box.CheckedChanged += new EventHandler(OnMarkerSwitch_CheckedChanged);
			panel.Controls.Add(box);
			return box;
		}

		public void SetPackage(CodeSummarizer package)
		{
			thePackage = package;
		}

		/// <summary>
		/// Maps the active document (0), the mapped file again (1) or the named file (2). Each path
		/// keeps its CodeFile, whose ViewProperty brings back how the map showed it.
		/// </summary>
		public void MapFile(int option, string file)
		{
			string path = file;
			if (option == 0)
			{
				path = GetActiveDocumentPath();
				if (path.Length == 0)
					return;
			}
			else if (option == 1)
			{
				if (theCodeFile == null)
					return;
				if (theCodeFile.bIsCollection)
				{
					ShowCollection();
					return;
				}
				path = theCodeFile.fileInfo.FullName;
			}

			CodeFile codeFile = (CodeFile)theCodeFiles[path];
			if (codeFile == null)
			{
				codeFile = new CodeFile(theCodeTags);
				codeFile.theMainControl = this;
			}
			codeFile.nMapOption = option;
			codeFile.sFileToMap = file;

			CodeFile oldFile = theCodeFile;
			theCodeFile = codeFile;
			if (!codeFile.initWithCurrentDoc(true))
			{
				theCodeFile = oldFile;
				return;
			}
			theCodeFiles[path] = codeFile;
			StartIndexing();

			// Large files parse on CodeFile's thread, which calls UpdateUI and UpdateLists itself.
			if (codeFile.GetLineCount() < 10000)
			{
				UpdateUI();
				UpdateLists();
			}
		}

		public void MapCurSelection()
		{
			if (theCodeFile == null)
				return;
			theCodeFile.ProcessSelection();
			UpdateMarkerList();
			ReFresh();
		}

		/// <summary>
		/// Shows the mapped file: the view takes it up again with the state it had when it was
		/// shown last. A file shown for the first time starts at the editor's caret.
		/// </summary>
		public void UpdateUI()
		{
			if (shownFile != null)
				SaveViewProperty(shownFile);
			shownFile = theCodeFile;
			ViewProperty vp = theCodeFile.viewProperty;

			theCodeView.SetCodeFile(theCodeFile);
			theCodeView.zoomFontValue = vp.zoomFontValue;
			theCodeView.zoomCodeModelValue = vp.zoomCodeModelValue;
			theCodeView.InitCodeView(true);
			theCodeView.bShowCurSelMarkers = vp.bShowCurSelMarkers;
			theCodeView.bShowSearchMarkers = vp.bShowSearchMarkers;
			// A collection follows no editor, so it shows no caret line or viewport.
			theCodeView.bShowCaretLine = theCodeView.bShowViewPort = !theCodeFile.bIsCollection;
			theCodeView.hightLineIndex = vp.hightLineIndex;
			theCodeView.curSelection = vp.curSelection;
			// The elements are new after each parse, so the current ones are found again from the
			// current line.
			theCodeView.currentLineIndex = vp.currentLineIndex;
			CodeLine codeLine = theCodeFile.GetDocLine(vp.currentLineIndex);
			if (codeLine != null)
			{
				theCodeView.currentFunction = codeLine.insideOfFunction;
				theCodeView.currentCodeElement = codeLine.insideCodeElement;
			}
			mapControl.AutoScrollPosition = new Point(-vp.autoScrollPosition.X, -vp.autoScrollPosition.Y);
			focalPoint.Top = vp.focalPosition;

			bUpdatingControls = true;
			fontZoom.Value = vp.zoomFontValue;
			elementZoom.Value = vp.zoomCodeModelValue;
			curSelMarkersBox.Checked = vp.bShowCurSelMarkers;
			searchMarkersBox.Checked = vp.bShowSearchMarkers;
			bUpdatingControls = false;

			if (theCodeFile.fileInfo != null)
			{
				fileLabel.Text = theCodeFile.fileInfo.Name;
				fileLabel.MainTip = theCodeFile.fileInfo.FullName;
			}
			else
			{
				fileLabel.Text = "Collection";
				fileLabel.MainTip = "The favorites of the mapped files";
			}

			if (vp.currentLineIndex == -1 && !theCodeFile.bIsCollection)
			{
				theCodeView.ShowViewPort();
				theCodeView.ShowCaretLine();
			}
			mapControl.Invalidate();
		}

		private void SaveViewProperty(CodeFile codeFile)
		{
			ViewProperty vp = codeFile.viewProperty;
			vp.autoScrollPosition = mapControl.AutoScrollPosition;
			vp.zoomFontValue = theCodeView.zoomFontValue;
			vp.zoomCodeModelValue = theCodeView.zoomCodeModelValue;
			vp.focalPosition = focalPoint.Top;
			vp.bShowCurSelMarkers = theCodeView.bShowCurSelMarkers;
			vp.bShowSearchMarkers = theCodeView.bShowSearchMarkers;
			vp.currentLineIndex = theCodeView.currentLineIndex;
			vp.hightLineIndex = theCodeView.hightLineIndex;
			vp.currentFunction = theCodeView.currentFunction;
			vp.currentCodeElement = theCodeView.currentCodeElement;
			vp.curSelection = theCodeView.curSelection;
		}

		public void ReFresh()
		{
			mapControl.Invalidate();
		}

		public void SetCaretLine(int oldLine, int newLine)
		{
			theCodeView.SetCaretLine(oldLine, newLine);
		}

		/// <summary>
		/// Follows the caret and the scrolling of the mapped file's view.
		/// </summary>
		public void AdviceTextViewEvents()
		{
			UnAdviceTextViewEvents();
			IConnectionPointContainer container = theCodeFile.vsTextView as IConnectionPointContainer;
			if (container == null)
				return;
			Guid viewEventsId = typeof(IVsTextViewEvents).GUID;
			container.FindConnectionPoint(ref viewEventsId, out viewConnectionPoint);
			viewConnectionPoint.Advise(this, out viewConnectionCookie);
		}

		public void UnAdviceTextViewEvents()
		{
			if (viewConnectionPoint != null && viewConnectionCookie != 0)
				viewConnectionPoint.Unadvise(viewConnectionCookie);
			viewConnectionCookie = 0;
			viewConnectionPoint = null;
		}

		#region IVsTextViewEvents Members

		public void OnSetFocus(IVsTextView pView)
		{
		}

		public void OnKillFocus(IVsTextView pView)
		{
		}

		public void OnSetBuffer(IVsTextView pView, IVsTextLines pBuffer)
		{
		}

		public void OnChangeScrollInfo(IVsTextView pView, int iBar, int iMinUnit, int iMaxUnits, int iVisibleUnits, int iFirstVisibleUnit)
		{
			// Bar 1 is the vertical one: the band of the lines the editor shows moves.
			if (iBar != 1)
				return;
			theCodeView.GetVisibleLinesInTextEditor();
			mapControl.Invalidate();
		}

		public void OnChangeCaretLine(IVsTextView pView, int iNewLine, int iOldLine)
		{
			SetCaretLine(iOldLine, iNewLine);
		}

		#endregion

		private void OnMap_Paint(object sender, PaintEventArgs e)
		{
			theCodeView.DrawDocument(e.Graphics, e.ClipRectangle);
		}

		/// <summary>
		/// A click in the left margin toggles a bookmark; a click on the text makes its line current,
		/// moves the editor there and starts a selection.
		/// </summary>
		private void OnMap_MouseDown(object sender, MouseEventArgs e)
		{
			if (shownFile == null)
				return;
			if (e.Button == MouseButtons.Right)
			{
				int favLine = theCodeView.PageCorrdToApproxLineIndex(e.Location);
				if (favLine >= 0 && !shownFile.bIsCollection)
					ToggleFavorite(shownFile, favLine);
				return;
			}
			if (e.Button != MouseButtons.Left)
				return;
			if (e.X <= theCodeView.MarginX)
			{
				// The buffer tells of the new marker later; the timer reads the markers again.
				if (theCodeView.SetCodeMarkerAt(e.Location) >= 0)
					LineMarkerTimer.Start();
				return;
			}
			theCodeView.setCurrentLine(e.Location);
			if (theCodeView.currentLineIndex >= 0)
				theCodeView.GoToVsDocLine(theCodeView.currentLineIndex);

			theCodeView.SetCurSelectionNull();
			int line = theCodeView.PageCoordinatesToLineIndex(e.Location);
			if (line >= 0)
			{
				theCodeView.bSelecting = true;
				theCodeView.orgSelPosition.iLine = line;
				theCodeView.orgSelPosition.iIndex = theCodeView.PageCoordinatesToColumnIndex(e.Location);
			}
			mapControl.Invalidate();
		}

		/// <summary>
		/// Dragging extends the selection; otherwise a label under the pointer shows its
		/// description and highlights its line.
		/// </summary>
		private void OnMap_MouseMove(object sender, MouseEventArgs e)
		{
			if (shownFile == null)
				return;
			if (theCodeView.bSelecting)
			{
				int line = theCodeView.PageCorrdToApproxLineIndex(e.Location);
				int col = theCodeView.PageCoordinatesToColumnIndex(e.Location);
				if (line < 0 || col < 0)
					return;
				TextPosition org = theCodeView.orgSelPosition;
				if (line < org.iLine || (line == org.iLine && col < org.iIndex))
					theCodeView.SetCurSelection(line, col, org.iLine, org.iIndex);
				else
					theCodeView.SetCurSelection(org.iLine, org.iIndex, line, col);
				theCodeView.EnsureVisible(line, col);
				mapControl.Invalidate();
				return;
			}

			CodeElementLabel label = theCodeView.GetHoverLabel(e.Location);
			if (label == null)
			{
				if (theCodeView.hightLineIndex != -1)
				{
					mapToolTip.Hide(mapControl);
					theCodeView.RemoveLineHighlight();
				}
			}
			else if (label.bValid)
			{
				mapToolTip.Show(label.description, mapControl, e.X + 10, e.Y + 15);
				theCodeView.HighlightLine(theCodeView.LineIndexToPageCoordinates(label.textSpan.iStartLine));
			}
		}

		private void OnMap_MouseUp(object sender, MouseEventArgs e)
		{
			theCodeView.bSelecting = false;
		}

		private void OnMap_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.C)
			{
				string text = theCodeView.GetCurrentSelectionText();
				if (text.Length > 0)
					Clipboard.SetText(text);
			}
		}

		private void OnLineMarkerTimer_Tick(object sender, EventArgs e)
		{
			theCodeFile.UpdateLineMarker();
		}

		/// <summary>
		/// The line current after a drag is the one CodeView puts the focal point under, so the
		/// point stays where it is dropped.
		/// </summary>
		private void OnFocalPoint_PositionChanged(object sender, decimal position)
		{
			if (bMovingFocalPoint || shownFile == null)
				return;
			Point pos = new Point(theCodeView.MarginX, (int)position - theCodeView.lineHeight - 10);
			if (theCodeView.PageCorrdToApproxLineIndex(pos) < 0)
				return;
			bMovingFocalPoint = true;
			theCodeView.setCurrentLine(pos);
			bMovingFocalPoint = false;
			mapControl.Invalidate();
		}

		private void OnFocalPanel_Resize(object sender, EventArgs e)
		{
			focalPoint.Max = ((Control)sender).Height - focalPoint.Height;
		}

		/// <summary>
		/// Zooming keeps the line under the focal point in place.
		/// </summary>
		private void OnFontZoom_ValueChanged(object sender, EventArgs e)
		{
			if (bUpdatingControls || shownFile == null)
				return;
			theCodeView.setPinPosition();
			theCodeView.SetFontZoomValue((int)fontZoom.Value);
			OnZoomChanged();
		}

		private void OnElementZoom_ValueChanged(object sender, EventArgs e)
		{
			if (bUpdatingControls || shownFile == null)
				return;
			theCodeView.setPinPosition();
			theCodeView.SetElementZoomValue((int)elementZoom.Value);
			OnZoomChanged();
		}

		private void OnZoomChanged()
		{
			// Labels take their places again when drawn; until then none is hit where it was.
			foreach (CodeElementLabel label in shownFile.codeLabels)
				label.Position = Point.Empty;
			theCodeView.CalculateDocSize();
			theCodeView.setScrollForPinPosition();
			mapControl.Invalidate();
		}

		private void OnMarkerSwitch_CheckedChanged(object sender, EventArgs e)
		{
			if (bUpdatingControls)
				return;
			theCodeView.bShowCurSelMarkers = curSelMarkersBox.Checked;
			theCodeView.bShowSearchMarkers = searchMarkersBox.Checked;
			mapControl.Invalidate();
		}

		/// <summary>
		/// A click on the file name makes the mapped document the editor's active one.
		/// </summary>
		private void OnFileLabel_Clicked(object sender, MouseEventArgs e)
		{
			if (shownFile == null || shownFile.fileInfo == null)
				return;
			DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
			if (dte == null)
				return;
			dte.Documents.Open(shownFile.fileInfo.FullName, "auto", false);
		}

		#region Lists and collection

		private void BeginList(ListKind kind)
		{
			showingList = kind;
			listCtrl.DeleteAllItems(true);
			listTargets.Clear();
		}

		private void AddListItem(CMListItemType type, string text, string tip, string exText, object target)
		{
			CMListItem item = new CMListItem();
			item.Type = type;
			item.ItemText = text;
			item.MainTip = tip;
			item.ItemExText = exText;
			listCtrl.AddItem(item, true);
			listTargets[item] = target;
		}

		private void AddLineItem(CMListItemType type, int line)
		{
			string text = theCodeFile.GetDocLineText(line).Trim();
			AddListItem(type, text, text, (line + 1).ToString(), line);
		}

		/// <summary>
		/// A click on an open document maps it; a click on any other entry goes to its line.
		/// </summary>
		private void OnList_MouseClick(object sender, MouseEventArgs e)
		{
			int part;
			int index = listCtrl.LineHitTest(e.Location, out part);
			CMListItem item = listCtrl.GetItem(index);
			if (item == null || listTargets[item] == null)
				return;
			if (showingList == ListKind.OpenDocuments)
				MapFile(2, (string)listTargets[item]);
			else
				GoToLine((int)listTargets[item]);
		}

		/// <summary>
		/// Makes the line current in the map and moves the editor there.
		/// </summary>
		private void GoToLine(int line)
		{
			theCodeView.GoToLine(line);
			theCodeView.setCurrentLine(theCodeView.LineIndexToPageCoordinates(line));
			theCodeView.GoToVsDocLine(line);
			mapControl.Invalidate();
		}

		public void ShowOpenDocuments()
		{
			BeginList(ListKind.OpenDocuments);
			DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
			if (dte == null)
				return;
			foreach (Document doc in dte.Documents)
				AddListItem(CMListItemType.LIT_OPENDOCUMENT, System.IO.Path.GetFileName(doc.FullName), doc.FullName, "", doc.FullName);
		}

		public void ShowFavoriteList()
		{
			BeginList(ListKind.Favorites);
			if (theCodeFile == null)
				return;
			foreach (FavoriteItem fav in theCodeFile.favoriteList)
				AddLineItem(fav.Type == FavoriteLineType.FLT_FUNCTION ? CMListItemType.LIT_FUNCTION : CMListItemType.LIT_SINGLELINE, fav.LineNum);
		}

		public void ShowFunctionList()
		{
			BeginList(ListKind.Functions);
			if (theCodeFile == null)
				return;
			foreach (CMCodeElement func in theCodeFile.funcList)
				AddListItem(CMListItemType.LIT_FUNCTION, func.Name, func.FullName, (func.textSpan.iStartLine + 1).ToString(), func.textSpan.iStartLine);
		}

		public void ShowCodeMarkerList()
		{
			BeginList(ListKind.Markers);
			if (theCodeFile == null)
				return;
			AddMarkerItems(CMListItemType.LIT_BOOKMARK, theCodeFile.bookmarkList);
			AddMarkerItems(CMListItemType.LIT_BREAKPOINT, theCodeFile.breakpointList);
			AddMarkerItems(CMListItemType.LIT_CURSELECTION, theCodeFile.curSelMarkList);
			AddMarkerItems(CMListItemType.LIT_SEARCHRESULT, theCodeFile.searchMarkList);
		}

		private void AddMarkerItems(CMListItemType type, ArrayList markers)
		{
			foreach (CodeMarker marker in markers)
				AddLineItem(type, marker.textSpan.iStartLine);
		}

		/// <summary>
		/// A right-click on a favorite line removes it; on any other line it adds the line, or the
		/// whole function when the line is a function's first.
		/// </summary>
		private void ToggleFavorite(CodeFile codeFile, int line)
		{
			int index = 0;
			while (index < codeFile.favoriteList.Count && ((FavoriteItem)codeFile.favoriteList[index]).LineNum < line)
				index++;
			if (index < codeFile.favoriteList.Count && ((FavoriteItem)codeFile.favoriteList[index]).LineNum == line)
			{
				codeFile.favoriteList.RemoveAt(index);
			}
			else
			{
				FavoriteItem fav = new FavoriteItem();
				fav.LineNum = line;
				fav.Type = codeFile.IsFunctionFirstLine(line) ? FavoriteLineType.FLT_FUNCTION : FavoriteLineType.FLT_SINGLELINE;
				codeFile.favoriteList.Insert(index, fav);
			}
			ShowFavoriteList();
		}

		/// <summary>
		/// Maps the favorites of every file mapped in this window as one file: a function favorite
		/// brings its function's lines, a line favorite its line. Each line remembers where it
		/// came from, so the editor goes back to its own file.
		/// </summary>
		public void ShowCollection()
		{
			CodeFile collection = new CodeFile(theCodeTags);
			collection.theMainControl = this;
			collection.bIsCollection = true;
			BeginList(ListKind.Collection);

			ArrayList paths = new ArrayList(theCodeFiles.Keys);
			paths.Sort();
			foreach (string path in paths)
			{
				CodeFile codeFile = (CodeFile)theCodeFiles[path];
				foreach (FavoriteItem fav in codeFile.favoriteList)
				{
					int endLine = fav.LineNum;
					CodeLine firstLine = codeFile.GetDocLine(fav.LineNum);
					if (firstLine == null)
						continue;
					if (fav.Type == FavoriteLineType.FLT_FUNCTION && firstLine.insideCodeElement != null)
						endLine = firstLine.insideCodeElement.textSpan.iEndLine;
					if (collection.GetLineCount() == 0)
						collection.languageType = codeFile.languageType;
					AddListItem(fav.Type == FavoriteLineType.FLT_FUNCTION ? CMListItemType.LIT_FUNCTION : CMListItemType.LIT_SINGLELINE,
						firstLine.lineText.Trim(), path, codeFile.fileInfo.Name + " " + (fav.LineNum + 1), collection.GetLineCount());
					for (int i = fav.LineNum; i <= endLine && i < codeFile.GetLineCount(); i++)
					{
						CodeLine line = new CodeLine();
						line.lineText = codeFile.GetDocLineText(i);
						line.origFileName = codeFile.fileInfo.Name;
						line.origFileFullName = codeFile.fileInfo.FullName;
						line.origLineIndex = i;
						collection.textLines.Add(line);
					}
				}
			}
			if (collection.GetLineCount() == 0)
				AddListItem(CMListItemType.LIT_SINGLELINE, "No favorites: right-click a line of the map to add one", "", "", null);

			string[] lineTexts = new string[collection.GetLineCount()];
			for (int i = 0; i < lineTexts.Length; i++)
				lineTexts[i] = collection.GetDocLineText(i);
			collection.strTextStream = string.Join("\n", lineTexts);
			collection.streamCount = collection.strTextStream.Length;
			collection.StreamToLineMap();
			collection.bEmpty = collection.GetLineCount() == 0;
			if (!collection.bEmpty)
				collection.fillCodeModelForCollection();

			// The collection follows no editor view.
			UnAdviceTextViewEvents();
			theCodeFile = collection;
			UpdateUI();
		}

		public void UpdateMarkerList()
		{
			if (showingList == ListKind.Markers)
				ShowCodeMarkerList();
		}

		/// <summary>
		/// Fills the showing list again from the mapped file; the collection's list goes, since
		/// the map no longer shows it.
		/// </summary>
		public void UpdateLists()
		{
			if (showingList == ListKind.OpenDocuments)
				ShowOpenDocuments();
			else if (showingList == ListKind.Favorites)
				ShowFavoriteList();
			else if (showingList == ListKind.Functions)
				ShowFunctionList();
			else if (showingList == ListKind.Markers)
				ShowCodeMarkerList();
			else if (showingList == ListKind.Collection && !theCodeFile.bIsCollection)
				BeginList(ListKind.None);
		}

		#endregion
	}
}
