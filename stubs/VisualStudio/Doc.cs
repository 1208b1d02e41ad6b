// The stand-in for Visual Studio: one open file. Its editor is a tab with a plain monospace text box;
// over that live text it serves the document's buffer (IVsTextLines, IVsTextStream, IVsTextLinesEvents
// through IConnectionPointContainer, line markers) and view (IVsTextView, IVsTextViewEvents as the caret
// moves and the text scrolls). Lines and columns are 0-based, as in Visual Studio's text interfaces.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace StandIn
{
	public class Doc
	{
		/// <summary>Visual Studio's bookmark marker type, MARKERTYPE.MARKER_BOOKMARK.</summary>
		public const int Bookmark = 3;

		public readonly string FullName;
		public readonly uint Cookie;
		public readonly TabPage Tab;
		public readonly TextBox Box;
		public readonly IVsTextLines Buffer;
		public readonly IVsTextView View;
		public EnvDTE.Document Document;

		private readonly List<Marker> markers = new List<Marker>();
		private readonly Sinks textSinks = new Sinks();
		private readonly Sinks viewSinks = new Sinks();
		private int caretLine;
		private int topLine;
		private string content;
		private List<int> starts;

		private class Marker
		{
			public int Type;
			public int Line;
			public int Index;
			public IVsTextLineMarker Com;
		}

		/// <summary>
		/// Advised sinks of one event interface, behind one connection point.
		/// </summary>
		private class Sinks
		{
			public readonly Dictionary<uint, object> All = new Dictionary<uint, object>();
			public readonly IConnectionPoint Point;
			private uint last;

			public Sinks()
			{
				Point = Fake.Make<IConnectionPoint>(new Members
				{
					{ "Advise", a => { All[++last] = a[0]; a[1] = last; return null; } },
					{ "Unadvise", a => { All.Remove((uint)a[0]); return null; } }
				});
			}

			public void Fire<T>(Action<T> call)
			{
				foreach (object sink in All.Values.ToArray())
				{
					call((T)sink);
				}
			}
		}

		public Doc(string fullName, uint cookie)
		{
			FullName = fullName;
			Cookie = cookie;
			Box = new TextBox { Multiline = true, WordWrap = false, ScrollBars = ScrollBars.Both, AcceptsTab = true, HideSelection = false, MaxLength = int.MaxValue, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 10) };
			Box.Text = File.ReadAllText(fullName).Replace("\r\n", "\n");
			Box.TextChanged += (s, e) => Changed();
			Tab = new TabPage(Path.GetFileName(fullName));
			Tab.Controls.Add(Box);
			Buffer = Fake.Make<IVsTextLines>(new Members
			{
				{ "GetLineCount", a => { a[0] = Starts().Count; return null; } },
				{ "GetLengthOfLine", a => { a[1] = LineText((int)a[0]).Length; return null; } },
				{ "GetLineText", a => { int start = Pos((int)a[0], (int)a[1]); a[4] = Content.Substring(start, Pos((int)a[2], (int)a[3]) - start); return null; } },
				{ "CreateEditPoint", a => { a[2] = EditPoint((int)a[0], (int)a[1]); return null; } },
				{ "CreateLineMarker", a => CreateLineMarker((int)a[0], (int)a[1], (int)a[2], (IVsTextLineMarker[])a[6]) },
				{ "FindMarkerByLineIndex", a => FindMarker((int)a[0], (int)a[1], (int)a[2], a) },
				{ "EnumMarkers", a => { a[6] = MarkerEnum(); return null; } },
				{ "GetSize", a => { a[0] = Content.Length; return null; } },
				{ "GetStream", a => { char[] text = Content.Substring((int)a[0], (int)a[1]).ToCharArray(); Marshal.Copy(text, 0, (IntPtr)a[2], text.Length); return null; } },
				{ "FindConnectionPoint", a => { a[1] = textSinks.Point; return null; } }
			}, typeof(IVsTextStream), typeof(IConnectionPointContainer));
			View = Fake.Make<IVsTextView>(new Members
			{
				{ "GetCaretPos", a => { int line = CaretLine; a[0] = line; a[1] = Box.SelectionStart - Starts()[line]; return null; } },
				{ "GetWordExtent", a => WordExtent((int)a[0], (int)a[1], (TextSpan[])a[3]) },
				{ "GetScrollInfo", a => { a[1] = 0; a[2] = Starts().Count - 1; a[3] = VisibleLines; a[4] = TopLine; return null; } },
				{ "GetBuffer", a => { a[0] = Buffer; return null; } },
				{ "FindConnectionPoint", a => { a[1] = viewSinks.Point; return null; } }
			}, typeof(IConnectionPointContainer));
		}

		/// <summary>
		/// The line under the caret (the start of the selection).
		/// </summary>
		public int CaretLine
		{
			get { return LineOf(Box.SelectionStart); }
		}

		/// <summary>
		/// The first visible line. Mono reports the scroll offset as the Y position of the text's first
		/// character.
		/// </summary>
		public int TopLine
		{
			get { return Math.Abs(Box.GetPositionFromCharIndex(0).Y) / LineHeight; }
		}

		public int VisibleLines
		{
			get { return Box.ClientSize.Height / LineHeight; }
		}

		private int LineHeight
		{
			get
			{
				List<int> starts = Starts();
				return starts.Count < 2 ? Box.Font.Height : Math.Max(1, Math.Abs(Box.GetPositionFromCharIndex(starts[1]).Y - Box.GetPositionFromCharIndex(0).Y));
			}
		}

		/// <summary>
		/// Moves the caret to a line and column and scrolls it into view.
		/// </summary>
		public void SetCaret(int line, int column)
		{
			Box.Select(Pos(line, column), 0);
			Box.ScrollToCaret();
			Poll();
		}

		/// <summary>
		/// Scrolls the text so that a line is the first visible one; the caret goes to that line.
		/// </summary>
		public void ScrollTo(int line)
		{
			Box.Select(Box.Text.Length, 0);
			Box.ScrollToCaret();
			SetCaret(line, 0);
		}

		/// <summary>
		/// Types text at the caret, replacing the selection, as a user would.
		/// </summary>
		public void Type(string text)
		{
			Box.SelectedText = text;
			Poll();
		}

		/// <summary>
		/// Ctrl+F2: a bookmark marker on the caret line, or none if it had one.
		/// </summary>
		public void ToggleBookmark()
		{
			int line = CaretLine;
			Marker mark = markers.Find(m => m.Type == Bookmark && m.Line == line);
			if (mark != null)
			{
				markers.Remove(mark);
			}
			else
			{
				CreateLineMarker(Bookmark, line, 0, null);
			}
		}

		/// <summary>
		/// Raises the view events for a caret line or first visible line that changed since the last call.
		/// </summary>
		public void Poll()
		{
			int line = CaretLine;
			int top = TopLine;
			if (line != caretLine)
			{
				int old = caretLine;
				caretLine = line;
				viewSinks.Fire<IVsTextViewEvents>(s => s.OnChangeCaretLine(View, line, old));
			}
			if (top != topLine)
			{
				topLine = top;
				viewSinks.Fire<IVsTextViewEvents>(s => s.OnChangeScrollInfo(View, 1, 0, Starts().Count - 1, VisibleLines, top));
			}
		}

		private void Changed()
		{
			content = null;
			starts = null;
			int line = CaretLine;
			TextLineChange[] change = { new TextLineChange { iStartLine = line, iOldEndLine = line, iNewEndLine = line } };
			textSinks.Fire<IVsTextLinesEvents>(s => s.OnChangeLineText(change, 1));
		}

		/// <summary>
		/// The offsets in the text where lines start; a line ends at the next '\n'.
		/// </summary>
		private List<int> Starts()
		{
			if (starts == null)
			{
				string text = Content;
				starts = new List<int> { 0 };
				for (int i = text.IndexOf('\n'); i >= 0; i = text.IndexOf('\n', i + 1))
				{
					starts.Add(i + 1);
				}
			}
			return starts;
		}

		/// <summary>
		/// The box's text, read once per change: the text box builds it anew on every read.
		/// </summary>
		private string Content
		{
			get
			{
				if (content == null)
				{
					content = Box.Text;
				}
				return content;
			}
		}

		private int LineOf(int pos)
		{
			List<int> starts = Starts();
			int line = starts.BinarySearch(pos);
			return line >= 0 ? line : ~line - 1;
		}

		private int Pos(int line, int column)
		{
			return Starts()[line] + column;
		}

		private string LineText(int line)
		{
			List<int> starts = Starts();
			int end = line + 1 < starts.Count ? starts[line + 1] - 1 : Content.Length;
			return Content.Substring(starts[line], end - starts[line]).TrimEnd('\r');
		}

		/// <summary>
		/// An EnvDTE EditPoint at a place of this buffer (Line and LineCharOffset 1-based, as in DTE).
		/// </summary>
		private EnvDTE.EditPoint EditPoint(int line, int index)
		{
			return Fake.Make<EnvDTE.EditPoint>(new Members
			{
				{ "get_Line", a => line + 1 },
				{ "get_LineCharOffset", a => index + 1 },
				{ "CreateEditPoint", a => EditPoint(line, index) },
				{ "GetText", a => Text(Pos(line, index), (EnvDTE.EditPoint)a[0]) }
			});
		}

		private string Text(int from, EnvDTE.EditPoint other)
		{
			int to = Pos(other.Line - 1, other.LineCharOffset - 1);
			return Content.Substring(Math.Min(from, to), Math.Abs(to - from));
		}

		private object CreateLineMarker(int type, int line, int index, IVsTextLineMarker[] result)
		{
			Marker mark = new Marker { Type = type, Line = line, Index = index };
			mark.Com = Fake.Make<IVsTextLineMarker>(new Members
			{
				{ "GetType", a => { a[0] = mark.Type; return null; } },
				{ "GetCurrentSpan", a => { ((TextSpan[])a[0])[0] = new TextSpan { iStartLine = mark.Line, iStartIndex = mark.Index, iEndLine = mark.Line, iEndIndex = mark.Index }; return null; } },
				{ "Invalidate", a => { markers.Remove(mark); return null; } }
			});
			markers.Add(mark);
			if (result != null)
			{
				result[0] = mark.Com;
			}
			return null;
		}

		/// <summary>
		/// The first marker of a type that starts after a place, searching forward as Visual Studio does.
		/// </summary>
		private object FindMarker(int type, int line, int index, object[] a)
		{
			Marker mark = markers.Where(m => m.Type == type && (m.Line > line || (m.Line == line && m.Index > index))).OrderBy(m => m.Line).ThenBy(m => m.Index).FirstOrDefault();
			a[4] = mark == null ? null : mark.Com;
			return mark == null ? VSConstants.S_FALSE : VSConstants.S_OK;
		}

		private IVsEnumLineMarkers MarkerEnum()
		{
			IVsTextLineMarker[] all = markers.OrderBy(m => m.Line).Select(m => m.Com).ToArray();
			int next = 0;
			return Fake.Make<IVsEnumLineMarkers>(new Members
			{
				{ "GetCount", a => { a[0] = all.Length; return null; } },
				{ "Next", a => { a[0] = next < all.Length ? all[next++] : null; return a[0] == null ? VSConstants.S_FALSE : VSConstants.S_OK; } },
				{ "Reset", a => { next = 0; return null; } }
			});
		}

		/// <summary>
		/// The word (letters, digits, '_') at a place; its end is exclusive. Off a word the span is empty.
		/// </summary>
		private object WordExtent(int line, int index, TextSpan[] span)
		{
			string text = LineText(line);
			int start = Math.Min(index, text.Length);
			int end = start;
			while (start > 0 && IsWordChar(text[start - 1]))
			{
				start--;
			}
			while (end < text.Length && IsWordChar(text[end]))
			{
				end++;
			}
			span[0] = new TextSpan { iStartLine = line, iStartIndex = start, iEndLine = line, iEndIndex = end };
			return null;
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}
	}
}
