/*
 * Drives the map window end to end through Host: each test writes sample files under a temp
 * folder, starts Host with them, runs the commands that show the window and map a file, then
 * inspects MainControl's CodeFile and CodeView. Anything touching the window runs inside vs.Ui,
 * commands go through vs.Exec, and each Exec result is asserted to be null. Mouse and key input
 * reaches the map by invoking Control's protected On* handlers through reflection. WaitFor polls
 * for state that settles after the call that caused it, such as bookmarks or a finished parser
 * thread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using StandIn;
using Xunit;

namespace Lantero.CodeSummarizer.Tests
{
	/// <summary>
	/// The map, driven through the stand-in for Visual Studio: toolbar commands, editor events and
	/// mouse events raised on the window's controls.
	/// </summary>
	public class MapTests
	{
		/// <summary>
		/// The text ends with '\n', so Split yields 17 entries with an empty last one. Twice's
		/// signature is line index 4 and Area's is 9. Area declares the local area at index 11 and
		/// returns it at 12, while Twice's parameter of the same name is used at index 6.
		/// </summary>
		internal const string Shapes =
			"namespace App\n{\n\tclass Shapes\n\t{\n\t\tint Twice(int area)\n\t\t{\n\t\t\treturn area + area;\n\t\t}\n\n" +
			"\t\tint Area(int w, int h)\n\t\t{\n\t\t\tint area = w * h;\n\t\t\treturn area;\n\t\t}\n\t}\n}\n";

		/// <summary>
		/// The name may carry a subfolder, such as "a/Shapes.cs", which CreateDirectory builds
		/// first; an existing file is overwritten. Each test uses its own letter folder, so samples
		/// of the same name don't share a path.
		/// </summary>
		internal static string Sample(string name, string text)
		{
			string path = Path.Combine(Path.GetTempPath(), "lantero-map-tests", name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>
		/// Opens the files, shows the window and maps the first file (command 288).
		/// </summary>
		internal static Host Map(out MainControl map, params string[] files)
		{
			// Both commands must succeed in this order, so the package's mainControl exists and
			// holds the mapped file when it is read afterwards.
			Host vs = Host.Start(files);
			Assert.Null(vs.Exec(257));
			Assert.Null(vs.Exec(288));
			map = vs.Package.mainControl;
			return vs;
		}

		/// <summary>
		/// GetMethod is taken from Control and invoked on the given control, so the control's own
		/// override of the handler runs, with a one-click MouseEventArgs at pt. A misspelt method
		/// name makes GetMethod return null and the Invoke throw.
		/// </summary>
		internal static void Raise(Control control, string method, MouseButtons button, Point pt)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(control, new object[] { new MouseEventArgs(button, 1, pt.X, pt.Y, 0) });
		}

		/// <summary>
		/// A point in the middle of a line's row of the map, at a column.
		/// </summary>
		internal static Point LinePoint(MainControl map, int line, int x)
		{
			// Half a line height is added to the row's top page coordinate, so the point falls
			// inside that line's row and not on its edge with the line above; for example, top 90
			// and lineHeight 10 give y 95.
			return new Point(x, map.theCodeView.LineIndexToPageCoordinates(line).Y + map.theCodeView.lineHeight / 2);
		}

		internal static void WaitFor(Host vs, Func<bool> done)
		{
			// Tries up to 200 times with 50 ms sleeps, about ten seconds, evaluating done on the
			// UI thread each time. The final assert makes a timeout fail the test instead of
			// returning quietly.
			for (int i = 0; i < 200 && !vs.Ui(done); i++)
				Thread.Sleep(50);
			Assert.True(vs.Ui(done));
		}

		[Fact]
		public void MapCurrentFileGivesFunctionsLabelsAndLines()
		{
			MainControl map;
			Host vs = Map(out map, Sample("a/Shapes.cs", Shapes));
			vs.Ui(() =>
			{
				CodeFile file = map.theCodeFile;
				// fileInfo holds the full path, so the subfolder and name given to Sample come
				// back joined to the temp directory.
				Assert.Equal(Path.Combine(Path.GetTempPath(), "lantero-map-tests", "a", "Shapes.cs"), file.fileInfo.FullName);
				Assert.Equal(Shapes.Split('\n').Length, file.GetLineCount());
				// funcList is in name order, Area before Twice, while codeLabels keep file order
				// and carry each function's start line index.
				Assert.Equal(new[] { "Area", "Twice" }, file.funcList.Cast<CMCodeElement>().Select(f => f.Name));
				Assert.Equal(new[] { "Twice 4", "Area 9" }, file.codeLabels.Cast<CodeElementLabel>().Select(l => l.Name + " " + l.textSpan.iStartLine));
				// funcList[1] is Twice in name order, and index 6 is its return line; index 8 is
				// the blank line between the methods, inside no function.
				Assert.Same(file.funcList[1], file.GetDocLine(6).insideOfFunction);
				Assert.Null(file.GetDocLine(8).insideOfFunction);

				// Going to line 7, as a user counts, makes index 6 current.
				map.theCodeView.GoToLine("7");
				Assert.Equal(6, map.theCodeView.currentLineIndex);
				// A view made for a mapped file before it has a control measures nothing yet.
				Assert.Equal(-1, new CodeView(file).currentLineIndex);
			});
		}

		[Fact]
		public void MapReadsNoMoreThanTheBuffersText()
		{
			Host vs = Host.Start(Sample("j/Shapes.cs", Shapes));
			Assert.Null(vs.Exec(257));
			vs.Ui(() =>
			{
				// Memory of the size the map asks for, freed full of other text just before, as it
				// may be after other work.
				for (int i = 0; i < 8; i++)
				{
					// Each block holds Shapes.Length + 1 UTF-16 characters, one more than the
					// text, filled with 'x'. A read past the text's end into reused memory would
					// bring those characters into strTextStream and fail the equality below.
					IntPtr used = Marshal.AllocCoTaskMem((Shapes.Length + 1) * 2);
					Marshal.Copy(Enumerable.Repeat('x', Shapes.Length + 1).ToArray(), 0, used, Shapes.Length + 1);
					Marshal.FreeCoTaskMem(used);
				}
				Assert.Null(vs.Exec(288));
				Assert.Equal(Shapes, vs.Package.mainControl.theCodeFile.strTextStream);
			});
		}

		[Fact]
		public void RefreshShowsAnEditMadeInTheEditor()
		{
			MainControl map;
			Host vs = Map(out map, Sample("b/Shapes.cs", Shapes));
			vs.Ui(() =>
			{
				// Index 8 is the blank line between Twice and Area. Typing at its column 0 pushes
				// that blank line down, so Half's signature becomes index 8 and sorts between Area
				// and Twice.
				vs.Docs[0].SetCaret(8, 0);
				vs.Docs[0].Type("\t\tint Half(int v)\n\t\t{\n\t\t\treturn v / 2;\n\t\t}\n");
			});
			Assert.Null(vs.Exec(309));
			vs.Ui(() =>
			{
				Assert.Equal(new[] { "Area", "Half", "Twice" }, map.theCodeFile.funcList.Cast<CMCodeElement>().Select(f => f.Name));
				Assert.Equal("\t\tint Half(int v)", map.theCodeFile.GetDocLineText(8));
			});
		}

		[Fact]
		public void RefreshSelectionMarksTheCaretWordInItsScope()
		{
			MainControl map;
			Host vs = Map(out map, Sample("c/Shapes.cs", Shapes));
			// On index 11, "\t\t\tint area" puts 'a' of area at column 7, so column 8 is inside
			// the word.
			vs.Ui(() => vs.Docs[0].SetCaret(11, 8));
			Assert.Null(vs.Exec(311));
			vs.Ui(() =>
			{
				// "area" is declared in Area, so its use in Twice is not marked.
				Assert.Equal("area", map.theCodeFile.curSelText);
				Assert.Equal(new[] { 11, 12 }, map.theCodeFile.curSelMarkList.Cast<CodeMarker>().Select(m => m.textSpan.iStartLine));
			});
		}

		[Fact]
		public void MarginClickTogglesABookmarkInTheBuffer()
		{
			MainControl map;
			Host vs = Map(out map, Sample("d/Shapes.cs", Shapes));
			// Column 3 is in the map's left margin, where a left click on a line toggles a
			// bookmark. The list is checked through WaitFor rather than at once.
			vs.Ui(() => Raise(map.mapControl, "OnMouseDown", MouseButtons.Left, LinePoint(map, 6, 3)));
			WaitFor(vs, () => map.theCodeFile.bookmarkList.Count == 1);
			vs.Ui(() =>
			{
				Microsoft.VisualStudio.TextManager.Interop.IVsTextLineMarker marker;
				// The buffer query must return 0, the success HRESULT, so the bookmark exists in
				// the editor buffer and not only in the map's lists.
				Assert.Equal(0, vs.Docs[0].Buffer.FindMarkerByLineIndex(3, 5, 0, 0, out marker));
				Assert.Contains(map.theCodeFile.bookmarkList[0], map.theCodeFile.GetDocLine(6).codeMarkers.Cast<object>());
				Assert.False(map.LineMarkerTimer.Enabled);
				// A second click at the same point removes the bookmark. The wait then needs both
				// the file's list and the line's marker list to be empty.
				Raise(map.mapControl, "OnMouseDown", MouseButtons.Left, LinePoint(map, 6, 3));
			});
			WaitFor(vs, () => map.theCodeFile.bookmarkList.Count == 0 && map.theCodeFile.GetDocLine(6).codeMarkers.Count == 0);
		}

		[Fact]
		public void BreakpointLandsOnItsLine()
		{
			MainControl map;
			string file = Sample("e/Shapes.cs", Shapes);
			Host vs = Map(out map, file);
			vs.Ui(() => vs.Dte.ToggleBreakpoint(file, 7));
			Assert.Null(vs.Exec(309));
			vs.Ui(() =>
			{
				CodeMarker bp = (CodeMarker)map.theCodeFile.breakpointList[0];
				Assert.Equal(6, bp.textSpan.iStartLine);
				Assert.Contains(bp, map.theCodeFile.GetDocLine(6).codeMarkers.Cast<object>());
			});
		}

		[Fact]
		public void MapFollowsTheEditorsCaretAndScroll()
		{
			MainControl map;
			StringBuilder text = new StringBuilder();
			// 300 four-line functions give 1200 lines. Scrolling the editor to 600 moves its top
			// line far past index 22, so the map's viewport follows the editor and no longer holds
			// 22.
			for (int i = 0; i < 300; i++)
				text.Append("int f" + i + "()\n{\n\treturn " + i + ";\n}\n");
			Host vs = Map(out map, Sample("f/long.cpp", text.ToString()));
			vs.Ui(() =>
			{
				// The map reads the editor's caret directly, with no command in between.
				vs.Docs[0].SetCaret(22, 2);
				Assert.Equal(22, map.theCodeView.GetCaretLine());
				vs.Docs[0].ScrollTo(600);
				Assert.True(map.theCodeView.IsLineInViewport(vs.Docs[0].TopLine));
				Assert.False(map.theCodeView.IsLineInViewport(22));
			});
		}

		[Fact]
		public void ClickHoverDragAndCopy()
		{
			MainControl map;
			Host vs = Map(out map, Sample("g/Shapes.cs", Shapes));
			vs.Ui(() =>
			{
				// Zoom 8 fixes the line geometry before any point is taken. Column 120 lies in the
				// code area, away from the left margin used for bookmarks.
				map.fontZoom.Value = 8;
				Raise(map.mapControl, "OnMouseDown", MouseButtons.Left, LinePoint(map, 11, 120));
				Raise(map.mapControl, "OnMouseMove", MouseButtons.Left, LinePoint(map, 12, 120));
				Raise(map.mapControl, "OnMouseUp", MouseButtons.Left, LinePoint(map, 12, 120));
				// The click made the line current and moved the editor; the drag selected.
				Assert.Equal(11, map.theCodeView.currentLineIndex);
				// Index 11 is inside Area, which is funcList[0] in name order.
				Assert.Same(map.theCodeFile.funcList[0], map.theCodeView.currentFunction);
				Assert.Equal(11, vs.Docs[0].CaretLine);
				int col = map.theCodeView.PageCoordinatesToColumnIndex(LinePoint(map, 11, 120));
				Assert.True(col > 0);
				string expected = map.theCodeFile.GetDocLineText(11).Substring(col) + "\r\n" + map.theCodeFile.GetDocLineText(12).Substring(0, col + 1) + "\r\n";
				Assert.Equal(expected, map.theCodeView.GetCurrentSelectionText());
				// Ctrl+C, sent through the protected OnKeyDown, must put exactly the selected text
				// on the clipboard.
				typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(map.mapControl, new object[] { new KeyEventArgs(Keys.Control | Keys.C) });
				Assert.Equal(expected, Clipboard.GetText());

				// A click below the last line throws nothing and leaves the editor where it was.
				Raise(map.mapControl, "OnMouseDown", MouseButtons.Left, LinePoint(map, map.theCodeFile.GetLineCount() - 1, 120) + new Size(0, 3 * map.theCodeView.lineHeight));
				Assert.Equal(-1, map.theCodeView.currentLineIndex);
				Assert.Equal(11, vs.Docs[0].CaretLine);

				// Hovering Area's label highlights its line.
				CodeElementLabel label = (CodeElementLabel)map.theCodeFile.codeLabels[1];
				// Refresh paints the map, which lays out the label positions before the hover
				// point is built. AutoScrollPosition.Y, zero or negative, moves the label's page
				// position into control coordinates, and the 2-pixel inset keeps the point inside
				// the label.
				map.mapControl.Refresh();
				Raise(map.mapControl, "OnMouseMove", MouseButtons.None, label.Position + new Size(2, 2 + map.mapControl.AutoScrollPosition.Y));
				// The hovered label's start line index becomes hightLineIndex, so Area's label
				// gives 9.
				Assert.Equal(9, map.theCodeView.hightLineIndex);
			});
		}

		[Fact]
		public void ClickingTheFileNameOpensTheMappedFile()
		{
			MainControl map;
			Host vs = Map(out map, Sample("k/Shapes.cs", Shapes), Sample("k/Other.cs", Shapes));
			vs.Ui(() =>
			{
				// Making the other document active means the click has to switch back to the
				// mapped file rather than find it already active.
				vs.Select(vs.Docs[1]);
				// fileLabel is private and read by reflection; the click goes to its first child
				// control.
				Control fileLabel = (Control)typeof(MainControl).GetField("fileLabel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(map);
				Raise(fileLabel.Controls[0], "OnMouseClick", MouseButtons.Left, new Point(2, 2));
				Assert.Equal(vs.Docs[0].FullName, vs.Active.FullName);
			});
		}

		[Fact]
		public void ZoomKeepsTheLineAtTheFocalPointAndEachFileKeepsItsView()
		{
			MainControl map;
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < 300; i++)
				text.Append("int f" + i + "()\n{\n\treturn " + i + ";\n}\n");
			string other = Sample("h/Shapes.cs", Shapes);
			Host vs = Map(out map, Sample("h/long.cpp", text.ToString()), other);
			// CodeView pins the line at the focal point's position plus the map's top margin.
			Func<int> focalLine = () => map.theCodeView.PageCorrdToApproxLineIndex(new Point(10, map.focalPoint.Position + 1));
			int line = 0;
			vs.Ui(() =>
			{
				map.fontZoom.Value = 6;
				map.theCodeView.GoToLine(500);
				line = focalLine();
				Assert.InRange(line, 400, 600);
				// Raising the zoom changes the line height, yet the same line must stay under the
				// focal point.
				map.fontZoom.Value = 12;
				Assert.Equal(line, focalLine());
			});
			// Mapping the other file gives it its own view, whose zoom reads 1 rather than the 12
			// just set. Mapping the long file again must restore zoom 12 and the same focal line.
			vs.Ui(() => map.MapFile(2, other));
			vs.Ui(() => Assert.Equal(1, map.fontZoom.Value));
			vs.Ui(() => map.MapFile(2, vs.Docs[0].FullName));
			vs.Ui(() =>
			{
				Assert.Equal(12, map.fontZoom.Value);
				Assert.Equal(line, focalLine());
			});
		}

		[Fact]
		public void LargeFileParsesOnTheWorkerThread()
		{
			MainControl map;
			StringBuilder text = new StringBuilder();
			// 2600 four-line functions make 10400 lines. The wait needs every function listed, a
			// parserThread created, and that thread finished.
			for (int i = 0; i < 2600; i++)
				text.Append("int f" + i + "()\n{\n\treturn " + i + ";\n}\n");
			Host vs = Map(out map, Sample("i/big.cpp", text.ToString()));
			WaitFor(vs, () => map.theCodeFile.funcList.Count == 2600 && map.theCodeFile.parserThread != null && !map.theCodeFile.parserThread.IsAlive);
			vs.Ui(() =>
			{
				Assert.Same(map.theCodeFile.funcList[0], map.theCodeFile.GetDocLine(0).insideOfFunction);
				// The scroll area must be taller than 10400 pixels, one for each text line.
				Assert.True(map.mapControl.AutoScrollMinSize.Height > 10400);
			});
		}

		[Fact]
		public void NoDocumentMapsNothing()
		{
			// Host starts with no open document, so mapping has no file to read. The mapping
			// command must still return null and keep the same CodeFile instance.
			Host vs = Host.Start();
			Assert.Null(vs.Exec(257));
			CodeFile before = vs.Ui(() => vs.Package.mainControl.theCodeFile);
			Assert.Null(vs.Exec(288));
			Assert.Same(before, vs.Ui(() => vs.Package.mainControl.theCodeFile));
		}
	}
}
