/*
 * Keeps an in-memory copy of one editor document, both as one text stream with normalized line
 * breaks and as a list of CodeLine records, and attaches parsed code elements and markers to those
 * lines. getCurrentDocText picks a document by nMapOption, subscribes to its text-change events,
 * copies its text and builds mapLineToPos, the table from line index to stream offset.
 * GetCodeStep, GetStreamPos, GetStreamText and FindCodeIdent use that table to convert between
 * line/column and offset. fillCodeModel then runs a CodeParser, and HashCodeElements ties the
 * element tree to lines before HashCodeMarkers adds bookmarks, breakpoints, braces, selection
 * hits, case lines and zone colors. initWithCurrentDoc runs the read before the fill, and files of
 * 10000 lines or more are parsed on a worker thread that reaches theMainControl through Invoke.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Windows.Forms;
using EnvDTE;
using System.Threading;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System.IO.Ports;

using System.Diagnostics;
using Microsoft.VisualStudio;

using Lantero.CodeSummarizer.CodeParsers;

namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// Registered with the buffer as an IVsTextLinesEvents sink; only OnChangeLineText reacts, by
	/// setting bDirty.
	/// </summary>
	public class CodeFile: IVsTextLinesEvents
	{
		/// <summary>
		/// When false, ParseCodeBlocks asks the parser to read the raw file and takes the language
		/// from the file extension instead of languageType.
		/// </summary>
		private bool fromBuffer = true;

		public FileInfo fileInfo;
		/// <summary>
		/// One CodeLine per buffer line, so a list index equals a 0-based line number;
		/// getCurrentDocText clears and refills it.
		/// </summary>
		public ArrayList textLines = new ArrayList();
		private Hashtable codeTags;
		private CMCodeElement codeModel = new CMCodeElement();
		public ArrayList codeLabels = new ArrayList();
		public CMLanguageType languageType = CMLanguageType.CMLanguageTypeUnKnown;
		/// <summary>
		/// Deepest nesting level reached by HashCodeElements; fillCodeModel resets it to 0 before
		/// hashing.
		/// </summary>
		private int codeModelDepth;

		private uint marginX = 1;
		private uint marginY;

		/// <summary>
		/// True while no lines are held; initWithCurrentDoc keeps it in step with GetLineCount.
		/// </summary>
		public bool bEmpty = true;
		public string parseError = "";

		public string curSelText;
		public ArrayList curSelMarkList;
		public string curSearchText;
		public ArrayList searchMarkList;

		public int parseState;

		// Other Stuff
		public ArrayList funcList;
		public ArrayList bookmarkList;
		public ArrayList breakpointList;
		public ArrayList favoriteList;

		public IVsTextLines curTextBuffer;
		public System.Threading.Thread parserThread;

		public MainControl theMainControl;

		private uint connectionCookie;

		/// <summary>
		/// Chooses the document getCurrentDocText reads: 0 the active document, 1 the file in
		/// fileInfo, 2 the path in sFileToMap; any other value makes it return false.
		/// </summary>
		public int nMapOption;
		public string sFileToMap = "";

		/// <summary>
		/// Whole buffer text after "\r\n" and lone '\r' are turned into '\n', so every line break
		/// is exactly one character.
		/// </summary>
		public string strTextStream = "";

		/// <summary>
		/// Line index to offset in strTextStream of that line's first character, filled by
		/// StreamToLineMap.
		/// </summary>
		public Dictionary<int, int> mapLineToPos = new Dictionary<int, int>();

		private FileCodeModel vsFileCodeModel;
		public EnvDTE.Document vsDocument;
		public IVsTextLines vsTextLines;
		public IVsTextView vsTextView;
		/// <summary>
		/// Length of strTextStream; zero makes the offset conversions return their "not found"
		/// values.
		/// </summary>
		public int streamCount;
		public bool bFileSwitched = false;

		private IConnectionPoint connectionPoint;

		/// <summary>
		/// Copy of the fillCodeModel argument, read later by ParserThreadFunc on the worker thread.
		/// </summary>
		private bool bNeedParse = true;
		public bool bDirty;

		public ViewProperty viewProperty = new ViewProperty();

		public bool bPreParseInstance = false;

		/// <summary>
		/// When true, labels carry each line's origFileName and ProcessZoneColor does nothing.
		/// </summary>
		public bool bIsCollection = false;

		/// <summary>
		/// Reads from the editor buffer and creates every list and string the marker methods use.
		/// </summary>
		public CodeFile(Hashtable codetags)
		{
			codeTags = codetags;
			fromBuffer = true;
			curSelText = "";
			curSelMarkList = new ArrayList();
			curSearchText = "";
			searchMarkList = new ArrayList();
			parseState = 0;
			parseError = "";
			funcList = new ArrayList();
			bookmarkList = new ArrayList();
			breakpointList = new ArrayList();
			favoriteList = new ArrayList();
			bFileSwitched = false;
		}


		/// <summary>
		/// Assigns only codeTags and fromBuffer; funcList, bookmarkList, breakpointList and the
		/// marker lists are left null, so they must be assigned before methods that use them run.
		/// </summary>
		public CodeFile(bool buff, Hashtable codetags)
		{
			codeTags = codetags;
			fromBuffer = buff;
			bFileSwitched = false;
		}

		/// <summary>
		/// Drops the buffer event subscription and the main control's view events; theMainControl
		/// must be set. Zeroing the cookie keeps a second call from unadvising again.
		/// </summary>
		public void Dispose()
		{
			if (connectionPoint != null && connectionCookie != 0)
				connectionPoint.Unadvise(connectionCookie);

			connectionCookie = 0;
			connectionPoint = null;

			theMainControl.UnAdviceTextViewEvents();
		}

		#region IVsTextLinesEvents Members

		/// <summary>
		/// Only flags the copy as stale; no reparse happens here.
		/// </summary>
		public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
		{
			bDirty = true;
			return;
		}

		public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
		{
		}

		/// <summary>
		/// Stops the marker timer, rebuilds bookmark and breakpoint markers, then refreshes the
		/// marker list and view; does nothing without a main control.
		/// </summary>
		public void UpdateLineMarker()
		{
			if (theMainControl == null)
				return;
			theMainControl.LineMarkerTimer.Stop();
			ProcessLineMarkers();
			theMainControl.UpdateMarkerList();
			theMainControl.ReFresh();
		}
		#endregion

		public Hashtable GetCodeTags()
		{
			return codeTags;
		}

		public FileInfo GetFileInfo()
		{
			return fileInfo;
		}

		public bool IsFromBuffer()
		{
			return fromBuffer;
		}

		/// <summary>
		/// Turns a stream offset into a column on the given line by subtracting the line's start
		/// offset; nPos stays -1 when there is no text, no map or the line is out of range.
		/// </summary>
		public CodeStep GetCodeStep(int streampos, int lineindex)
		{
			CodeStep codepos;
			codepos = new CodeStep();
			codepos.nLine = lineindex;
			codepos.nPos = -1;

			if (streamCount == 0)
				return codepos;
			if (mapLineToPos == null)
				return codepos;
			if (mapLineToPos.Count == 0)
				return codepos;
			if (lineindex < 0 || lineindex >= GetLineCount())
				return codepos;

			if (mapLineToPos.ContainsKey(lineindex) == false)
				return codepos;

			int pos = ((int)mapLineToPos[lineindex]);
			codepos.nPos = streampos - pos;

			if (streampos >= streamCount || strTextStream[streampos] == '\n')
				codepos.nPos--;

			// A result before the line start, such as an empty line whose '\n' gives -1, is
			// clamped to column 0.
			if (codepos.nPos < 0)
				codepos.nPos = 0;

			return codepos;
		}

		/// <summary>
		/// Inverse of GetCodeStep: line start offset plus column, or -1 when the line has no map
		/// entry. The column is not checked against the line's length.
		/// </summary>
		public int GetStreamPos(CodeStep step)
		{
			int pos = -1;

			if (streamCount == 0)
				return pos;
			if (mapLineToPos == null)
				return pos;
			if (mapLineToPos.Count == 0)
				return pos;
			if (mapLineToPos.ContainsKey(step.nLine))
				pos = ((int)mapLineToPos[step.nLine]) + step.nPos;
			return pos;
		}

		/// <summary>
		/// Both span ends are converted to stream offsets; "" comes back when either end is
		/// unmapped or the end lies past the stream.
		/// </summary>
		public string GetStreamText(TextSpan textspan)
		{
			CodeStep start, end;
			start = new CodeStep();
			start.nLine = textspan.iStartLine;
			start.nPos = textspan.iStartIndex;
			int startpos = GetStreamPos(start);

			end = new CodeStep();
			end.nLine = textspan.iEndLine;
			end.nPos = textspan.iEndIndex;
			int endpos = GetStreamPos(end);

			string text = "";
			// End offset is inclusive, so the length is endpos - startpos + 1. A single-character
			// span (endpos == startpos) yields that character.
			if (endpos >= startpos && startpos >= 0 && endpos < streamCount)
				text = strTextStream.Substring(startpos, endpos - startpos + 1);
			return text;
		}

		public CMCodeElement GetCodeModel()
		{
			return codeModel;
		}

		public void SetCodeModel(CMCodeElement cm)
		{
			codeModel = cm;
		}

		/// <summary>
		/// Returns null for any index outside 0..Count-1.
		/// </summary>
		public CodeLine GetDocLine(int line)
		{
			if (line < 0 || line > textLines.Count - 1)
				return null;
			return (CodeLine)textLines[line];
		}

		/// <summary>
		/// True when the line opens the contextual element it lies in, or when startLineOf was set
		/// by HashCodeElements or by ProcessCaseLines for case and default lines. An index equal to
		/// Count passes the first check but GetDocLine returns null for it.
		/// </summary>
		public bool IsBlockFirstLine(int lineindex)
		{
			bool st = false;
			if (lineindex < 0 || lineindex > textLines.Count)
				return false;

			CodeLine curLine = GetDocLine(lineindex);
			if (curLine == null)
				return false;

			if (curLine.insideCodeElement != null && curLine.insideCodeElement.IsContextual())
			{
				if (lineindex == curLine.insideCodeElement.textSpan.iStartLine)
					st = true;
			}
			if (curLine.startLineOf != null)
				st = true;
			return st;
		}

		/// <summary>
		/// Looks only at the innermost element recorded for the line, so it is true just on the
		/// first line of a function or property.
		/// </summary>
		public bool IsFunctionFirstLine(int lineindex)
		{
			bool st = false;
			if (lineindex < 0 || lineindex > textLines.Count)
				return false;

			CodeLine curLine = GetDocLine(lineindex);
			if (curLine == null)
				return false;
			if (curLine.insideCodeElement != null && curLine.insideCodeElement.IsContextual())
			{
				if (curLine.insideCodeElement.Type == CMElementType.cmCMElementFunction ||
						curLine.insideCodeElement.Type == CMElementType.cmCMElementProperty)
				{
					if (lineindex == curLine.insideCodeElement.textSpan.iStartLine)
						st = true;
				}
			}
			return st;
		}

		/// <summary>
		/// Returns "" for any index outside the held lines.
		/// </summary>
		public string GetDocLineText(int line)
		{
			if (line < 0)
				return "";
			if (line > textLines.Count - 1)
				return "";
			return ((CodeLine)textLines[line]).lineText;
		}

		public int GetLineCount()
		{
			return textLines.Count;
		}

		public int GetCodeModelDepth()
		{
			return codeModelDepth;
		}

		public void SetCodeModelDepth(int value)
		{
			codeModelDepth = value;
		}

		/// <summary>
		/// With needparse false the text is not reread and fillCodeModel skips parsing, so only
		/// markers are rebuilt from the lines already held. Returns false when the read fails or
		/// the buffer has no lines.
		/// </summary>
		public bool initWithCurrentDoc(bool needparse)
		{
			bFileSwitched = false;
			// bEmpty tells whether lines are held, also when this returns false.
			bEmpty = GetLineCount() <= 0;

			if (needparse)
			{
				if (!getCurrentDocText())
				{
					bEmpty = GetLineCount() <= 0;
					return false;
				}

				bEmpty = GetLineCount() <= 0;
				if (GetLineCount() <= 0)
					return false;

				bEmpty = false;
			}

			if (!fillCodeModel(needparse))
				return false;

			return true;
		}

		/// <summary>
		/// Returns null when DTE or its active document is missing; otherwise looks up the view by
		/// the document's full name.
		/// </summary>
		public IVsTextView CheckActiveTextDocView()
		{
			DTE app = (DTE)Package.GetGlobalService(typeof(DTE));
			if (app == null || app.ActiveDocument == null)
				return null;

			IVsTextLines ivsTextLines;
			return CheckTextDocView(app.ActiveDocument.FullName, out ivsTextLines);
		}

		/// <summary>
		/// Walks the running document table for the entry whose moniker equals fullname with an
		/// exact, case-sensitive compare, and returns the first text view on its buffer.
		/// ivsTextLines is set even when no view is found.
		/// </summary>
		public IVsTextView CheckTextDocView(string fullname, out IVsTextLines ivsTextLines)
		{
			IVsTextView activeTextView = null;
			ivsTextLines = null;

			int returnvalue = 0;

			// get the RDT service
			IVsRunningDocumentTable pRDT = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
			if (pRDT == null)
				return activeTextView;

			// get the enum of all running docs
			IEnumRunningDocuments ppEnum;
			returnvalue = pRDT.GetRunningDocumentsEnum(out ppEnum);
			if (returnvalue != 0)
				return activeTextView;

			// iterate through running documents
			while (true)
			{
				uint celt = 1;
				uint[] rgelt = new uint[celt];
				uint pceltFetched = 0;
				returnvalue = ppEnum.Next(celt, rgelt, out pceltFetched);
				if (returnvalue != VSConstants.S_OK || pceltFetched < 1)
					break;

				uint grfRDTFlags;
				uint dwReadLocks;
				uint dwEditLocks;
				string pbstrMkDocument;
				IVsHierarchy openingPrj;
				uint pitemid;
				IntPtr ppunkDocData;

				returnvalue = pRDT.GetDocumentInfo(rgelt[0], out grfRDTFlags, out dwReadLocks, out dwEditLocks, out pbstrMkDocument, out openingPrj, out pitemid, out ppunkDocData);
				if (returnvalue == VSConstants.S_OK)
				{
					// Non-matching entries have their doc-data reference released before moving
					// on.
					if (fullname != pbstrMkDocument)
					{
						if (ppunkDocData != IntPtr.Zero)
							Marshal.Release(ppunkDocData);
						continue;
					}

					// GetObjectForIUnknown holds its own reference, so releasing the raw pointer
					// right after balances the one GetDocumentInfo returned.
					object someObject = Marshal.GetObjectForIUnknown(ppunkDocData);
					Marshal.Release(ppunkDocData);
					ivsTextLines = someObject as IVsTextLines;

					IVsTextManager txtMgr = Package.GetGlobalService(typeof(VsTextManagerClass)) as IVsTextManager;
					if (txtMgr == null)
						return activeTextView;

					IVsEnumTextViews enumTextViews = null;
					returnvalue = txtMgr.EnumViews(ivsTextLines, out enumTextViews);
					if (returnvalue != VSConstants.E_FAIL)
					{
						uint fetched = 1;
						IVsTextView[] views = new IVsTextView[1];
						uint pceltFetchedT = 0;
						returnvalue = enumTextViews.Next(fetched, views, ref pceltFetchedT);
						if (returnvalue == VSConstants.S_OK && pceltFetchedT >= 1)
						{
							activeTextView = views[0];
						}
					}
				}
				// Reached after the matching entry or after GetDocumentInfo fails; either way the
				// search ends there.
				break;
			}
			return activeTextView;
		}

		/// <summary>
		/// Besides returning the buffer, stores the found view in vsTextView, which
		/// getCurrentDocText then needs for the caret position.
		/// </summary>
		private IVsTextLines GetTextBuffer(string fullname)
		{
			IVsTextLines textLines = null;
			if (fullname.Length == 0)
				return textLines;

			vsTextView = CheckTextDocView(fullname, out textLines);
			return textLines;
		}

		/// <summary>
		/// Stores the active view in vsTextView and returns its buffer, or null when there is no
		/// view or GetBuffer fails.
		/// </summary>
		private IVsTextLines GetActiveTextBuffer()
		{
			IVsTextLines textLines = null;
			int returnvalue = 0;
			IVsTextManager txtMgr = Package.GetGlobalService(typeof(VsTextManagerClass)) as IVsTextManager;
			if (txtMgr == null)
				return textLines;

			IVsTextView textView = null;

			txtMgr.GetActiveView(0, null, out textView);
			if (textView == null)
				return textLines;

			vsTextView = textView;
			returnvalue = textView.GetBuffer(out textLines);
			if (returnvalue != VSConstants.S_OK)
				return null;
			return textLines;
		}

		/// <summary>
		/// Searches open DTE documents that have a TextDocument object for an exact full-name match
		/// and records it in vsDocument; when none matches, vsDocument keeps its previous value.
		/// Exceptions are swallowed and give null.
		/// </summary>
		private FileCodeModel GetFileCodeModel(string filename)
		{
			FileCodeModel ret = null;
			if (filename.Length == 0)
				return null;

			DTE dte = null;
			try
			{
				dte = (DTE)Package.GetGlobalService(typeof(DTE));
				if (dte == null)
					return ret;

				foreach (EnvDTE.Document doc in dte.Documents)
				{
					TextDocument txdoc = doc.Object("") as TextDocument;
					if (txdoc == null)
						continue;

					if (doc.FullName == filename)
					{
						ret = doc.ProjectItem.FileCodeModel;
						vsDocument = doc;
						break;
					}
				}
			}
			catch (System.Exception)
			{
			}
			return ret;
		}

		/// <summary>
		/// vsDocument becomes the active document even when it has no code model; an exception
		/// leaves the result null.
		/// </summary>
		private FileCodeModel GetActiveFileCodeModel()
		{
			FileCodeModel ret = null;

			DTE dte = null;
			try
			{
				dte = (DTE)Package.GetGlobalService(typeof(DTE));
				if (dte == null)
					return ret;
				if (dte.ActiveDocument == null)
					return ret;

				if (dte.ActiveDocument.ProjectItem.FileCodeModel != null)
					ret = dte.ActiveDocument.ProjectItem.FileCodeModel;

				vsDocument = dte.ActiveDocument;
			}
			catch (System.Exception)
			{
			}
			return ret;

		}

		/// <summary>
		/// Refreshes the whole text copy in a fixed order: find the document, subscribe to buffer
		/// events, read the caret, copy and normalize the stream, build the line map, then rebuild
		/// textLines. vsDocument and theMainControl must be set by this point.
		/// </summary>
		public bool getCurrentDocText()
		{
			int returnvalue = 0;

			string oldFileName = "";
			if (fileInfo != null)
				oldFileName = fileInfo.FullName;

			FileCodeModel fileCodeModel = null;
			if (nMapOption == 0)
			{
				fileCodeModel = GetActiveFileCodeModel();
			}
			else
				if (nMapOption == 1)
				{
					FileInfo sel = GetFileInfo();
					if (sel == null)
						return false;
					fileCodeModel = GetFileCodeModel(sel.FullName);
				}
				else
					if (nMapOption == 2)
					{
						fileCodeModel = GetFileCodeModel(sFileToMap);
					}
					else
						return false;
			if (fileCodeModel != null)
				vsFileCodeModel = fileCodeModel;

			// fileInfo always comes from vsDocument, so a failed lookup leaves the previous
			// document in place here.
			fileInfo = new FileInfo(vsDocument.FullName);
			// A different full name than before flags a switch; initWithCurrentDoc clears the flag
			// before the next read.
			if (oldFileName.CompareTo(fileInfo.FullName) != 0)
				bFileSwitched = true;

			IVsTextLines textLines = null;
			if (nMapOption == 0)
			{
				FileInfo fi = GetFileInfo();
				textLines = GetTextBuffer(fi.FullName);
			}
			else
				if (nMapOption == 1)
				{
					FileInfo fi = GetFileInfo();
					textLines = GetTextBuffer(fi.FullName);
				}
				else
					if (nMapOption == 2)
					{
						textLines = GetTextBuffer(sFileToMap);
					}
					else
						return false;
			if (textLines == null)
				return false;

			vsTextLines = textLines;
			if (vsTextLines != null)
			{
				IConnectionPointContainer container = vsTextLines as IConnectionPointContainer;
				if (container != null)
				{
					// Reading the buffer again replaces the last subscription.
					if (connectionPoint != null && connectionCookie != 0)
						connectionPoint.Unadvise(connectionCookie);
					Guid textEventsId = typeof(IVsTextLinesEvents).GUID;
					container.FindConnectionPoint(ref textEventsId, out connectionPoint);
					connectionPoint.Advise(this, out connectionCookie);
				}
			}
			// The main control subscribes to view events each time the buffer is read.
			theMainControl.AdviceTextViewEvents();

			int line = -1;
			int idx = -1;
			if (vsTextView == null)
				return false;
			// The caret line is passed to the main control before any parsing.
			vsTextView.GetCaretPos(out line, out idx);
			theMainControl.SetCaretLine(-1, line);

			IVsTextStream textStream;
			textStream = vsTextLines as IVsTextStream;

			strTextStream = "";
			int size = 0;

			// GetSize counts UTF-16 characters, matching the two bytes per character allocated
			// below.
			returnvalue = textStream.GetSize(out size);

			IntPtr dataPointer = IntPtr.Zero;
			try
			{
				// GetSize counts UTF-16 characters; one extra character is allocated so the buffer
				// has room beyond the copied text. GetStream writes no null after the text, so
				// PtrToStringUni reads just the size characters copied.
				dataPointer = Marshal.AllocCoTaskMem(((int)size + 1) * 2);
				textStream.GetStream(0, size, dataPointer);
				strTextStream = Marshal.PtrToStringUni(dataPointer, size);
			}
			finally
			{
				if (dataPointer != IntPtr.Zero)
					Marshal.FreeCoTaskMem(dataPointer);
			}
			// Example: "a\r\nb\rc" becomes "a\nb\nc". "\r\n" must be replaced before lone '\r', or
			// each pair would become two breaks.
			strTextStream = strTextStream.Replace("\r\n", "\n");
			strTextStream = strTextStream.Replace('\r', '\n');
			streamCount = strTextStream.Length;

			// The map has to be built after normalization, because its offsets index the
			// normalized string.
			StreamToLineMap();


			// Lines are rebuilt from the buffer's own line API, not by splitting the stream; a
			// line whose length or text can't be read is stored as "".
			this.textLines.Clear();

			int nlineCount = 0;
			returnvalue = textLines.GetLineCount(out nlineCount);
			if (returnvalue != VSConstants.S_OK)
				return false;

			for (int i = 0; i < nlineCount; ++i)
			{
				string lineText = "";
				int linelen = 0;
				returnvalue = textLines.GetLengthOfLine(i, out linelen);
				if (returnvalue == VSConstants.S_OK)
				{
					returnvalue = textLines.GetLineText(i, 0, i, linelen, out lineText);
					if (returnvalue != VSConstants.S_OK)
						lineText = "";
				}

				CodeLine docline = new CodeLine();
				docline.lineText = lineText;
				docline.lineStatus = 0;
				this.textLines.Add(docline);
			}

			return true;
		}

		public void StreamToLineMap()
		{
			mapLineToPos.Clear();
			int lineindex = 0;
			bool bStart = true;
			for (int i = 0; i < streamCount; i++)
			{
				if (bStart)
				{
					mapLineToPos.Add(lineindex, i);
					bStart = false;
				}
				int x = strTextStream[i];
				if (x == '\n')
				{
					lineindex++;
					bStart = true;
				}
				if (i == streamCount - 1)
				{
					if (bStart)
					{
						mapLineToPos.Add(lineindex, i);
						bStart = false;
					}
				}
			}
		}

		public void ClearCodeModel()
		{
			codeModel = new CMCodeElement();
		}


		/// <summary>
		/// Parses the shared buffer as a non-header file, shows any parse exception in a message
		/// box, then rebuilds the function list and labels without adding markers.
		/// </summary>
		public bool fillCodeModelForCollection()
		{
			ParseCodeBlocksForCollection();
			funcList.Clear();
			codeLabels.Clear();
			CMCodeElement ele = GetCodeModel();
			HashCodeElements(ele, ele.codeElements, 1);
			funcList.Sort();
			return true;
		}

		/// <summary>
		/// Needs vsDocument. With needparse, labels and elements are cleared and the language is
		/// detected before parsing. Returns true at once even when parsing continues on the worker
		/// thread.
		/// </summary>
		public bool fillCodeModel(bool needparse)
		{
			if (vsDocument == null)
				return false;

			codeModelDepth = 0;
			if (needparse)
			{
				codeLabels.Clear();
				codeModel.codeElements.Clear();

				CheckLanguage();
			}
			bNeedParse = needparse;

			// Below 10000 lines, parsing, hashing and markers all run synchronously on the
			// caller's thread.
			if (GetLineCount() < 10000)
			{
				if (bNeedParse)
				{
					ParseCodeBlocks(vsDocument.ProjectItem);
					funcList.Clear();
					CMCodeElement ele = GetCodeModel();
					HashCodeElements(ele, ele.codeElements, 1);
					funcList.Sort();
				}

				HashCodeMarkers();
			}
			else
			{
				parserThread = new System.Threading.Thread(new ThreadStart(ParserThreadFunc));
				parserThread.Priority = System.Threading.Thread.CurrentThread.Priority;
				parserThread.Start();
			}
			return true;
		}

		/// <summary>
		/// Worker-thread body for large files. UpdateUI is marshaled with Invoke once after the
		/// parse and again after the markers; HashCodeMarkers adds its own marshaled updates in
		/// between.
		/// </summary>
		private void ParserThreadFunc()
		{
			DeThreadUIUpdate upd = new DeThreadUIUpdate(this.theMainControl.UpdateUI);
			if (bNeedParse)
			{
				ParseCodeBlocks(vsDocument.ProjectItem);
				funcList.Clear();
				CMCodeElement ele = GetCodeModel();
				HashCodeElements(ele, ele.codeElements, 1);
				funcList.Sort();
			}
			theMainControl.Invoke(upd);
			HashCodeMarkers();
			theMainControl.Invoke(upd);
		}

		/// <summary>
		/// Parses only when the language is unknown, C++ or C#; any other detected language returns
		/// without parsing.
		/// </summary>
		public void preParseFile()
		{
			CheckLanguage();

			if (languageType != CMLanguageType.CMLanguageTypeUnKnown
				&& languageType != CMLanguageType.CMLanguageTypeCPP
				&& languageType != CMLanguageType.CMLanguageTypeCSharp)
				return;


			ParseCodeBlocks(vsDocument.ProjectItem);
		}

		/// <summary>
		/// Falls back to C++ when there is no fileInfo; otherwise the type comes from the file
		/// extension.
		/// </summary>
		private void CheckLanguage()
		{
			languageType = CMLanguageType.CMLanguageTypeCPP;

			FileInfo fi;
			fi = GetFileInfo();

			if (fi == null)
				return;

			languageType = CMLanguage.GetFileLanguageType(fi.Extension);
		}

		/// <summary>
		/// In buffer mode the parser reads the in-memory text with languageType from CheckLanguage;
		/// otherwise it reads the raw file with a type taken from the extension. Either way it is
		/// marked as a header by extension.
		/// </summary>
		public void ParseCodeBlocks(ProjectItem pitem)
		{
			CodeParser codeParser = null;

			bool bHeader = CMLanguage.IsHeaderFile(fileInfo.Extension);
			if (fromBuffer)
			{
				codeParser = new CodeParser(this, languageType, bHeader);
				codeParser.SetParseRawFile(false);
			}
			else
			{
				if (fileInfo == null)
					return;
				CMLanguageType lType = CMLanguage.GetFileLanguageType(fileInfo.Extension);
				codeParser = new CodeParser(this, lType, bHeader);
				codeParser.SetParseRawFile(true);
			}

			codeParser.ParseFile();
		}

		public void ParseCodeBlocksForCollection()
		{
			CodeParser codeParser = new CodeParser(this, languageType, false);
			codeParser.SetParseRawFile(false);
			try
			{
				codeParser.ParseFile();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

		}

		// looking for an identifier in text
		private void FindCodeIdent(string name, TextSpan textSpan, bool findfirst, out ArrayList results)
		{

			// No line map means no text, so an empty list is returned without parsing.
			if (mapLineToPos.Count == 0)
			{
				results = new ArrayList();
				return;
			}

			bool bHeader = CMLanguage.IsHeaderFile(fileInfo.Extension);
			CodeParser codeParser = new CodeParser(this, languageType, bHeader);
			codeParser.SetSearch(true);
			codeParser.InitParserState(false);

			// calculate start and end file pos
			codeParser.ParserState.parseStart = mapLineToPos[textSpan.iStartLine] + textSpan.iStartIndex;
			codeParser.ParserState.parseEnd = mapLineToPos[textSpan.iEndLine] + textSpan.iEndIndex;
			codeParser.ParserState.streamPos = codeParser.ParserState.parseStart;
			codeParser.ParserState.lineIndex = textSpan.iStartLine;
			codeParser.ParserState.bNewLine = false;
			codeParser.ParserState.bEOF = false;
			codeParser.ParserState.codeUnGetCharState.streamPos = codeParser.ParserState.streamPos;
			codeParser.ParserState.codeUnGetCharState.lineIndex = codeParser.ParserState.lineIndex;
			codeParser.ParserState.codeUnGetCharState.bNewLine = false;
			codeParser.ParserState.codeUnGetCharState.bEOF = false;
			codeParser.ParserState.ungetCharState.streamPos = codeParser.ParserState.streamPos;
			codeParser.ParserState.ungetCharState.lineIndex = codeParser.ParserState.lineIndex;
			codeParser.ParserState.ungetCharState.bNewLine = false;
			codeParser.ParserState.ungetCharState.bEOF = false;
			codeParser.ParserState.ungetCharState2.streamPos = codeParser.ParserState.streamPos;
			codeParser.ParserState.ungetCharState2.lineIndex = codeParser.ParserState.lineIndex;
			codeParser.ParserState.ungetCharState2.bNewLine = false;
			codeParser.ParserState.ungetCharState2.bEOF = false;
			codeParser.FindIdentifier(name, findfirst, out results);
		}

		/// <summary>
		/// Removes every bookmark and breakpoint marker from the lines, then rebuilds them:
		/// bookmarks from the buffer's line markers and breakpoints from the debugger.
		/// </summary>
		public void ProcessLineMarkers()
		{
			int retvalue = 0;

			if (vsTextLines == null)
				return;

			int LastLine = 0;
			retvalue = vsTextLines.GetLineCount(out LastLine);
			if (retvalue != 0)
				return;

			int idx = GetDocLineText(LastLine - 1).Length;
			int i;
			CodeLine cdline;
			int j;
			CodeMarker style;
			for (i = 0; i < LastLine; i++)
			{
				cdline = GetDocLine(i);
				if (cdline == null)
					break;
				for (j = 0; j < cdline.codeMarkers.Count; j++)
				{
					style = (CodeMarker)cdline.codeMarkers[j];
					if (style.markType == CMMarkerType.CMMARKER_BOOKMARK
						|| style.markType == CMMarkerType.CMMARKER_BREAKPOINT)
					{
						cdline.codeMarkers.RemoveAt(j);
						// Stepping back after RemoveAt keeps the marker that shifted into slot j
						// from being skipped.
						j--;
					}
				}
			}

			IVsEnumLineMarkers pEnum = null;
			ENUMMARKERFLAGS dwFlags = ENUMMARKERFLAGS.EM_ENTIREBUFFER;
			// Enumerates markers from the start of the buffer to the end of the last held line.
			vsTextLines.EnumMarkers(0, 0, LastLine, idx, 0, (uint)dwFlags, out pEnum);
			if (retvalue != 0 || pEnum == null)
				return;
			int nCount = 0;
			bookmarkList.Clear();
			retvalue = pEnum.GetCount(out nCount);
			for (int i2 = 0; i2 < nCount; i2++)
			{
				IVsTextLineMarker pMarker = null;
				retvalue = pEnum.Next(out pMarker);
				if (retvalue == 0 && pMarker != null)
				{
					int type = -1;
					retvalue = pMarker.GetType(out type);
					// Only markers whose type value equals CMMARKER_BOOKMARK are kept; each is
					// added to every line its span covers.
					if ((CMMarkerType)type == CMMarkerType.CMMARKER_BOOKMARK)
					{
						TextSpan[] outspan = new TextSpan[1];
						retvalue = pMarker.GetCurrentSpan(outspan);
						if (retvalue == 0)
						{
							CodeMarker codemark = new CodeMarker();
							codemark.markType = (CMMarkerType)type;
							codemark.textSpan = outspan[0];
							bookmarkList.Add(codemark);

							TextSpan span = outspan[0];
							for (int line = span.iStartLine; line <= span.iEndLine; line++)
							{
								CodeLine tline = GetDocLine(line);
								if (tline != null)
									tline.codeMarkers.Add(codemark);
							}
						}
					}
				}
			}
			pEnum.Reset();
			pEnum = null;

			bookmarkList.Sort();

			// process breakpoints
			DTE dte = null;
			dte = (DTE)Package.GetGlobalService(typeof(DTE));
			if (dte == null)
				return;

			breakpointList.Clear();
			EnvDTE.Debugger debug = dte.Debugger;
			foreach (EnvDTE.Breakpoint bp in debug.Breakpoints)
			{
				if (fileInfo.FullName.ToUpper().CompareTo(bp.File.ToUpper()) == 0)
				{
					CodeLine cline = GetDocLine(bp.FileLine - 1);
					if (cline != null)
					{
						CodeMarker codemark = new CodeMarker();
						codemark.markType = CMMarkerType.CMMARKER_BREAKPOINT;
						codemark.textSpan.iStartLine = bp.FileLine - 1;
						codemark.textSpan.iStartIndex = 0;
						codemark.textSpan.iEndLine = bp.FileLine - 1;
						codemark.textSpan.iEndIndex = 0;
						// markerData is 1 for an enabled breakpoint and 0 for a disabled one.
						codemark.markerData = 1;
						if (bp.Enabled == false)
							codemark.markerData = 0;
						breakpointList.Add(codemark);
						cline.codeMarkers.Add(codemark);
					}
				}
			}
			breakpointList.Sort();
		}

		/// <summary>
		/// Marker passes run in a fixed order. Zone colors read insideOfFunction, so
		/// HashCodeElements must have run on the current model first.
		/// </summary>
		public void HashCodeMarkers()
		{
			ProcessLineMarkers();

			MarkBraces();

			ProcessSelection();

			ProcessCaseLines();

			CMCodeElement ele = GetCodeModel();
			ProcessZoneColor(ele.codeElements);

			// For large files this runs on the worker thread, so UI and list refreshes go through
			// Invoke.
			if (GetLineCount() >= 10000)
			{
				DeThreadUIUpdate upd = new DeThreadUIUpdate(this.theMainControl.UpdateUI);
				theMainControl.Invoke(upd);

				DeThreadUIUpdate upd2 = new DeThreadUIUpdate(this.theMainControl.UpdateLists);
				theMainControl.Invoke(upd2);
			}
		}

		protected TextSpan GetTextSpanAfter(TextSpan sp)
		{
			int nlineCount = GetLineCount();
			TextSpan textSpan = new TextSpan();

			if (sp.iEndIndex == GetDocLineText(sp.iEndLine).Length - 1)
			{
				if (sp.iEndLine >= nlineCount - 1)
				{
					Util.InitTextSpan(ref textSpan);
					return textSpan;
				}
				textSpan.iStartLine = sp.iEndLine + 1;
				textSpan.iStartIndex = 0;
			}
			else
			{
				textSpan.iStartLine = sp.iEndLine;
				textSpan.iStartIndex = sp.iEndIndex + 1;
			}
			textSpan.iEndLine = nlineCount - 1;
			textSpan.iEndIndex = GetDocLineText(nlineCount - 1).Length - 1;
			if (textSpan.iEndIndex < 0)
				textSpan.iEndIndex = 0;
			return textSpan;
		}

		/// <summary>
		/// Replaces the previous search hits. Each hit gets a CMMARKER_SEARCHRESULT marker on its
		/// line and in searchMarkList, with an inclusive end; "foo" at column 4 spans 4..6.
		/// </summary>
		public void SearchText(string text)
		{
			curSearchText = text;

			string upperText = text.ToUpper();
			int nlineCount = GetLineCount();
			// first remove old markers
			RemoveMarkers(searchMarkList);
			for (int i = 0; i < nlineCount; i++)
			{
				string tText = GetDocLineText(i);
				CodeLine cline = GetDocLine(i);
				tText = tText.ToUpper();
				int col = 0;
				// Matching is case-insensitive because both line and search text are upper-cased.
				// The text must not be empty (the search box passes none): an empty text never advances.
				while (col < tText.Length)
				{
					col = tText.IndexOf(upperText, col);
					if (col == -1)
						break;
					TextSpan curSpan = new TextSpan();
					curSpan.iStartLine = i;
					curSpan.iEndLine = i;
					curSpan.iStartIndex = col;
					curSpan.iEndIndex = col + upperText.Length - 1;

					CodeMarker codeMark = new CodeMarker();
					codeMark.markType = CMMarkerType.CMMARKER_SEARCHRESULT;
					codeMark.textSpan = curSpan;
					cline.codeMarkers.Add(codeMark);
					searchMarkList.Add(codeMark);
					// Searching resumes right after a hit, so a hit starting right after another is
					// marked but overlapping hits are not. Example: "aaaa" searched for "aa" marks
					// columns 0 and 2.
					col += upperText.Length;
				}
			}
		}

		/// <summary>
		/// Removes the list's markers from their lines and empties the list.
		/// </summary>
		protected void RemoveMarkers(ArrayList markList)
		{
			int j;
			for (j = 0; j < markList.Count; j++)
			{
				CodeMarker mk = (CodeMarker)markList[j];
				if (mk != null)
				{
					// A marker is looked up only on its start line, which is where SearchText and
					// ProcessSelection put it.
					CodeLine cline2 = GetDocLine(mk.textSpan.iStartLine);
					if (cline2 != null)
					{
						int sin = cline2.codeMarkers.IndexOf(mk);
						if (sin >= 0 && sin < cline2.codeMarkers.Count)
							cline2.codeMarkers.RemoveAt(sin);
					}
				}
			}
			markList.Clear();
		}

		/// <summary>
		/// Finds the word under the caret through the view's word extent and reads it from the
		/// buffer through two EditPoints. With no view it returns false and a span of all -1.
		/// </summary>
		public bool FindCurrentWord(out string text, out TextSpan textspan)
		{
			text = "";
			textspan.iStartLine = -1;
			textspan.iStartIndex = -1;
			textspan.iEndLine = -1;
			textspan.iEndIndex = -1;
			if (vsTextView == null)
				return false;

			int iLine = -1;
			int iIndex = -1;
			vsTextView.GetCaretPos(out iLine, out iIndex);

			TextSpan[] span = new TextSpan[1];
			vsTextView.GetWordExtent(iLine, iIndex, (uint)WORDEXTFLAGS.WORDEXT_CURRENT, span);

			// have to resort to the following mess..
			object sp;
			// The buffer returns edit points as plain objects, so they are cast to EnvDTE
			// EditPoint to read text between them.
			vsTextLines.CreateEditPoint(span[0].iStartLine, span[0].iStartIndex, out sp);
			EditPoint ep1 = (EditPoint)sp;
			vsTextLines.CreateEditPoint(span[0].iEndLine, span[0].iEndIndex, out sp);
			EditPoint ep2 = (EditPoint)sp;
			if (ep1 == null || ep2 == null)
				return false;
			text = ep1.CreateEditPoint().GetText(ep2);
			textspan = span[0];

			return true;

		}

		/// <summary>
		/// Marks every occurrence of the word under the caret. Starting at the innermost element of
		/// the caret line, it climbs Parent links until an element has a tag with exactly that
		/// name, then searches only that element's span. With no such tag, an empty word or no
		/// line, the whole document is searched.
		/// </summary>
		public bool ProcessSelection()
		{
			string text;
			TextSpan textspan;
			if (FindCurrentWord(out text, out textspan) == false)
				return false;

			bool bFound = false;
			if (text.Length == 0)
				bFound = true;
			CodeLine cline = GetDocLine(textspan.iStartLine);
			if (cline == null)
				bFound = true;
			CMCodeElement cmparen = cline != null ? cline.insideCodeElement : null;
			CodeTag foundTag = null;
			bool bFoundTag = false;
			while (bFound == false && bFoundTag == false)
			{
				if (cmparen == null)
					break;
				int i;
				for (i = 0; i < cmparen.tagList.Count; i++)
				{
					foundTag = (CodeTag)cmparen.tagList[i];
					if (foundTag.Name.CompareTo(text) == 0)
					{
						bFoundTag = true;
						break;
					}
				}
				if (bFoundTag)
					break;
				cmparen = cmparen.Parent;
			}


			TextSpan parentSpan = new TextSpan();
			if (bFoundTag)
			{
				parentSpan = cmparen.textSpan;
			}
			else
			{
				parentSpan.iStartLine = 0;
				parentSpan.iStartIndex = 0;
				parentSpan.iEndLine = GetLineCount() - 1;
				string tText = GetDocLineText(parentSpan.iEndLine);
				parentSpan.iEndIndex = tText.Length - 1;
			}

			ArrayList results;
			// look for identifer in text
			FindCodeIdent(text, parentSpan, false, out results);
			curSelText = text;

			// first remove old markers
			RemoveMarkers(curSelMarkList);

			// Old selection markers are gone by now, so curSelMarkList holds only this pass's
			// hits.
			int nfound = results.Count;
			for (int i = 0; i < nfound; i++)
			{
				TextSpan curSpan = (TextSpan)results[i];
				CodeMarker st = new CodeMarker();
				st.markType = CMMarkerType.CMMARKER_CURRSELECTION;
				st.textSpan = curSpan;
				CodeLine spline = GetDocLine(curSpan.iStartLine);
				if (spline != null)
				{
					spline.codeMarkers.Add(st);
					curSelMarkList.Add(st);
				}
			}

			return true;
		}

		/// <summary>
		/// Parser-driven searches for "{" and "}" over the whole document; each hit adds a marker
		/// to its start line.
		/// </summary>
		protected void MarkBraces()
		{
			int LastLine = GetLineCount() - 1;
			if (LastLine < 0)
				return;
			int lastIndex = GetDocLineText(LastLine).Length - 1;

			TextSpan textSpan;
			textSpan.iStartLine = 0;
			textSpan.iStartIndex = 0;
			textSpan.iEndLine = LastLine;
			textSpan.iEndIndex = lastIndex;


			// find braces
			ArrayList results;
			FindCodeIdent("{", textSpan, false, out results);
			int j;
			for (j = 0; j < results.Count; j++)
			{
				TextSpan curSpan = (TextSpan)results[j];
				CodeMarker codemark = new CodeMarker();
				codemark.markType = CMMarkerType.CMMARKER_OPENBREACE;
				codemark.textSpan = curSpan;
				CodeLine spline = GetDocLine(curSpan.iStartLine);
				if (spline != null)
					spline.codeMarkers.Add(codemark);

			}

			results.Clear();
			FindCodeIdent("}", textSpan, false, out results);
			for (j = 0; j < results.Count; j++)
			{
				TextSpan curSpan = (TextSpan)results[j];
				CodeMarker codemark = new CodeMarker();
				codemark.markType = CMMarkerType.CMMARKER_OPENBREACE;
				codemark.textSpan = curSpan;
				CodeLine spline = GetDocLine(curSpan.iStartLine);
				if (spline != null)
					spline.codeMarkers.Add(codemark);
			}
		}

		/// <summary>
		/// Lines where the parser finds "case" or "default" get startLineOf set to their innermost
		/// element, which makes IsBlockFirstLine true for them.
		/// </summary>
		protected void ProcessCaseLines()
		{
			int LastLine = GetLineCount() - 1;
			if (LastLine < 0)
				return;
			int lastIndex = GetDocLineText(LastLine).Length - 1;

			TextSpan textSpan;
			textSpan.iStartLine = 0;
			textSpan.iStartIndex = 0;
			textSpan.iEndLine = LastLine;
			textSpan.iEndIndex = lastIndex;


			// find case
			ArrayList results;
			FindCodeIdent("case", textSpan, false, out results);
			int j;
			for (j = 0; j < results.Count; j++)
			{
				TextSpan curSpan = (TextSpan)results[j];
				CodeLine spline = GetDocLine(curSpan.iStartLine);
				if (spline != null)
					spline.startLineOf = spline.insideCodeElement;
			}

			// find default
			results.Clear();
			FindCodeIdent("default", textSpan, false, out results);
			for (j = 0; j < results.Count; j++)
			{
				TextSpan curSpan = (TextSpan)results[j];
				CodeLine spline = GetDocLine(curSpan.iStartLine);
				if (spline != null)
					spline.startLineOf = spline.insideCodeElement;
			}
		}

		/// <summary>
		/// Walks the element tree depth first, setting each element's level and Parent. Only
		/// contextual elements mark lines and are descended into. Children run after their parent,
		/// so a line ends up with its innermost element: a class at depth 1 holding a method at
		/// depth 2 leaves the method's lines at level 2 and codeModelDepth at 2.
		/// </summary>
		protected void HashCodeElements(CMCodeElement parent, ArrayList elms, int codeDepth)
		{
			for (int i = 0; i < elms.Count; i++)
			{
				CMCodeElement cm = (CMCodeElement)elms[i];
				cm.codeModelLevel = codeDepth;
				cm.Parent = parent;
				if (codeDepth > codeModelDepth)
					codeModelDepth = codeDepth;

				if (cm.IsContextual())
				{
					// Functions and properties go into funcList and get a label whose description
					// starts as the full name.
					if (cm.Type == CMElementType.cmCMElementFunction || cm.Type == CMElementType.cmCMElementProperty)
					{
						funcList.Add(cm);
						CodeElementLabel codeLab = new CodeElementLabel();
						codeLab.Name = cm.Name;
						codeLab.fullName = cm.FullName;
						codeLab.textSpan = cm.textSpan;
						codeLab.elementType = cm.Type;
						codeLab.Parameters = "";
						codeLab.description = cm.FullName;
						if (bIsCollection)
						{
							// In collection mode the label also names the file the start line came
							// from, on a new line.
							CodeLine cline = GetDocLine(cm.textSpan.iStartLine);
							if (cline != null)
								codeLab.description = codeLab.description + "\n[" + cline.origFileName + "]";
						}
						codeLabels.Add(codeLab);
					}
					for (int j = cm.textSpan.iStartLine; j <= cm.textSpan.iEndLine; j++)
					{
						CodeLine line = GetDocLine(j);
						if (line != null)
						{
							line.insideCodeElement = cm;
							line.codeModelLevel = codeDepth;
							if (j == cm.textSpan.iStartLine)
								line.startLineOf = cm;
							if (cm.Type == CMElementType.cmCMElementFunction || cm.Type == CMElementType.cmCMElementProperty)
							{
								CodeLine codeLine = (CodeLine)this.textLines[j];
								codeLine.insideOfFunction = cm;
							}
						}
					}
					HashCodeElements(cm, cm.codeElements, codeDepth + 1);
				}
			}
		}

		protected void ProcessZoneColor(ArrayList elms)
		{
			if (bIsCollection)
				return;

			int nfuncCount = 0;
			int curColor = 0;
			int lineCount = 0;

			int nlineCount = GetLineCount();
			CMCodeElement lastFunc = null;
			for (int i = 0; i < nlineCount; i++)
			{
				CodeLine line = GetDocLine(i);
				if (line != null)
				{
					line.ZoneColorIndex = curColor % 9;
					bool canResetColor = false;
					if (line.insideOfFunction != null)
					{
						if (line.insideOfFunction.textSpan.iEndLine == i)
							canResetColor = true;
						if (line.insideOfFunction != lastFunc)
						{
							nfuncCount++;
							lastFunc = line.insideOfFunction;
						}
					}
					lineCount++;
					if (lineCount >= 500 || nfuncCount > 10)
					{
						if (canResetColor)
						{
							lineCount = 0;
							nfuncCount = 0;
							curColor++;
						}
					}
				}
			}
		}
	}


}
