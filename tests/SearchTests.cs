/*
 * Exercises the main control's search end to end. The constructor writes four small source files
 * into a fresh temp folder and starts a Host over them. On the UI thread it maps util.cpp into a
 * new MainControl, makes Program.cs active and waits for the indexing thread to finish. Tests type
 * a word and raise Enter through reflection, then read back the popup's three columns, the search
 * marks the mapped file holds and draws, and the Find window's rows. Every control access goes
 * through vs.Ui so it runs on the host's UI thread; Dispose closes the popup and control, then
 * deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BraraVan;
using CMFindToolWindow = Lantero.CodeSummarizer.CustomizedUI.CMFindToolWindow;
using CMSearchFrm = Lantero.CodeSummarizer.CustomizedUI.CMSearchFrm;
using StandIn;
using Xunit;

namespace Lantero.CodeSummarizer.Tests
{
	/// <summary>
	/// The search box, the indexed search popup and the Find window, driven through the stand-in.
	/// Each test maps lib/util.cpp in a control of its own (the tool window's control keeps the
	/// project table of the first solution it mapped), then makes app/Program.cs the active document.
	/// </summary>
	public class SearchTests : IDisposable
	{
		/// <summary>
		/// A random folder name keeps each test instance's files apart, so Dispose can delete the
		/// whole tree without touching files another test is using.
		/// </summary>
		private string dir = Path.Combine(Path.GetTempPath(), "search-" + Path.GetRandomFileName());
		private Host vs;
		private MainControl control;
		private string program, counter, util;

		public SearchTests()
		{
			program = Write("app/Program.cs", "class Program\n{\n\tint count = Count(counts);\n\tint mount;\n}\n");
			counter = Write("app/Counter.cs", "class Counter\n{\n\tint account;\n\tint count;\n}\n");
			util = Write("lib/util.cpp", "int count_all();\nint coun = count;\n");
			string header = Write("lib/util.h", "int recount(int n);\n");
			vs = Host.Start(program, counter, util, header);
			control = vs.Ui(() =>
			{
				MainControl c = new MainControl();
				c.SetPackage(vs.Package);
				// util.cpp is selected before MapFile and Program.cs after it, so the map column
				// searches util.cpp while the current-document column searches Program.cs.
				vs.Select(Doc(util));
				c.MapFile(0, "");
				vs.Select(Doc(program));
				return c;
			});
			// Joining the private indexing thread, with a ten-second limit, makes every test start
			// from a finished index; the assert fails the test if indexing hangs.
			Thread indexing = vs.Ui(() => (Thread)Field(Field(control, "indexingManager"), "indexingThread"));
			Assert.True(indexing.Join(10000));
		}

		public void Dispose()
		{
			vs.Ui(() =>
			{
				((Form)Field(control, "searchFrm")).Dispose();
				control.Dispose();
			});
			// The recursive delete also removes the app and lib subfolders that Write created.
			Directory.Delete(dir, true);
		}

		private string Write(string name, string text)
		{
			string path = Path.Combine(dir, name);
			// Creating the subfolder first lets names such as "lib/util.cpp" be written into an
			// empty folder.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		private Doc Doc(string path)
		{
			return vs.Docs.Find(d => d.FullName == path);
		}

		private static object Field(object o, string name)
		{
			// Only private instance fields declared on the object's runtime type are found; with a
			// misspelt name GetField returns null and the call throws NullReferenceException.
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		private static void Raise(Control c, string method, EventArgs e)
		{
			// Invoking Control's protected On* handler fires the event as user input would,
			// without a window message; the call dispatches virtually, so a derived control's
			// override runs.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
		}

		private static void Click(Control c, System.Drawing.RectangleF rect)
		{
			// The click lands two pixels inside the left edge, halfway down: a rectangle at (10,
			// 20) with height 16 is clicked at (12, 28).
			Raise(c, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, (int)rect.X + 2, (int)(rect.Y + rect.Height / 2), 0));
		}

		private TextBox Box
		{
			// Single throws unless exactly one TextBox is a direct child of the control.
			get { return control.Controls.OfType<TextBox>().Single(); }
		}

		private CMSearchFrm Popup
		{
			get { return (CMSearchFrm)Field(control, "searchFrm"); }
		}

		private CMSearchCtrl SearchCtrl
		{
			get { return (CMSearchCtrl)Popup.Controls[0]; }
		}

		private void Search(string word)
		{
			vs.Ui(() =>
			{
				Box.Text = word;
				// Enter is raised after the text is set, because the key handler is what runs the
				// search.
				Raise(Box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			});
		}

		// A column's groups (exact | near | part), each "token@file" sorted.
		private string Column(CMIdxSearchItemCategory category)
		{
			// In each group, items are read by index until the first null (at most 100) and sorted
			// ordinally, so "Count" sorts before "count"; an empty group still leaves its slot
			// between the " | " separators.
			return vs.Ui(() => string.Join(" | ", new[] { CMIdxSearchItemGroup.ISG_EXACT, CMIdxSearchItemGroup.ISG_NEARMATCH, CMIdxSearchItemGroup.ISG_PARTMATCH }.Select(g =>
				string.Join(" ", Enumerable.Range(0, 100).Select(i => SearchCtrl.GetItem(category, g, i)).TakeWhile(i => i != null)
					.Select(i => i.ItemText + "@" + i.ExtText).OrderBy(s => s, StringComparer.Ordinal)))));
		}

		private CMIdxSearchItem Item(CMIdxSearchItemCategory category, string token)
		{
			// Groups are searched in the order exact, near, part, and the first exact text match
			// is returned; First throws if no item matches. Callers wrap this in vs.Ui.
			return new[] { CMIdxSearchItemGroup.ISG_EXACT, CMIdxSearchItemGroup.ISG_NEARMATCH, CMIdxSearchItemGroup.ISG_PARTMATCH }
				.SelectMany(g => Enumerable.Range(0, 100).Select(i => SearchCtrl.GetItem(category, g, i)).TakeWhile(i => i != null)).First(i => i.ItemText == token);
		}

		private int SearchMarks
		{
			get { return vs.Ui(() => ((CodeFile)Field(control, "theCodeFile")).searchMarkList.Count); }
		}

		// The search marks the lines hold, which the view draws: "line:column" each.
		private string DrawnSearchMarks
		{
			get
			{
				return vs.Ui(() =>
				{
					CodeFile file = (CodeFile)Field(control, "theCodeFile");
					// Only search-result markers are kept, each printed as its zero-based line
					// index and start column.
					return string.Join(" ", Enumerable.Range(0, file.GetLineCount()).SelectMany(i => file.GetDocLine(i).codeMarkers.Cast<CodeMarker>()
						.Where(m => m.markType == CMMarkerType.CMMARKER_SEARCHRESULT).Select(m => i + ":" + m.textSpan.iStartIndex)));
				});
			}
		}

		private CMListCtrl FindList
		{
			get { return (CMListCtrl)vs.Package.findControl.Controls[0]; }
		}

		[Fact]
		public void SearchMarksTheMapAndFillsTheThreeColumns()
		{
			Search("count");
			// The two marks are the two "count" hits in util.cpp, inside "count_all" and in "=
			// count"; "coun" is shorter than the word.
			Assert.Equal(2, SearchMarks);
			Assert.True(vs.Ui(() => Popup.Visible));
			Assert.Equal("count@util.cpp | coun@util.cpp | count_all@util.cpp", Column(CMIdxSearchItemCategory.ISC_CURRENTMAP));
			// Count and count are both exact, which shows exact matching ignores case; counts
			// appears as both a near and a part match.
			Assert.Equal("Count@Program.cs count@Program.cs | counts@Program.cs mount@Program.cs | counts@Program.cs", Column(CMIdxSearchItemCategory.ISC_CURRENTDOC));
			// The project column covers lib, so util.h's recount shows up as a part match.
			Assert.Equal("count@util.cpp | coun@util.cpp | count_all@util.cpp recount@util.h", Column(CMIdxSearchItemCategory.ISC_CURRENTPRJ));
			// An item's tip holds the full path of its file.
			Assert.Equal(util, vs.Ui(() => Item(CMIdxSearchItemCategory.ISC_CURRENTMAP, "count").ItemTip));

			// The popup paints whenever it is invalidated (as its items are when clicked); Enter on an
			// empty box leaves it as it is; Escape hides it.
			int paints = 0;
			vs.Ui(() => { SearchCtrl.Paint += (s, e) => paints++; SearchCtrl.Invalidate(); });
			// SpinUntil polls for up to five seconds because the paint arrives through the UI
			// message loop, not inside the Ui call.
			Assert.True(SpinWait.SpinUntil(() => paints > 0, 5000));
			vs.Ui(() => { paints = 0; SearchCtrl.Invalidate(); });
			Assert.True(SpinWait.SpinUntil(() => paints > 0, 5000));
			// Enter on an empty box leaves the earlier results in the columns.
			Search("");
			Assert.Equal("count@util.cpp | coun@util.cpp | count_all@util.cpp", Column(CMIdxSearchItemCategory.ISC_CURRENTMAP));
			vs.Ui(() => Raise(Box, "OnKeyDown", new KeyEventArgs(Keys.Escape)));
			Assert.False(vs.Ui(() => Popup.Visible));

			// With every column hidden the popup stays away; a column shown again brings back the
			// popup and its list.
			vs.Ui(() => { Popup.SetMapVisible(false); Popup.SetDocVisible(false); Popup.SetPrjVisible(false); });
			Search("count");
			Assert.False(vs.Ui(() => Popup.Visible));
			vs.Ui(() => Popup.SetDocVisible(true));
			Search("count");
			Assert.True(vs.Ui(() => Popup.Visible && SearchCtrl.Visible));
		}

		[Fact]
		public void ANewSearchRemovesTheLastOnesMarks()
		{
			Search("count");
			Assert.Equal("0:4 1:11", DrawnSearchMarks);
			Search("countx");
			// "countx" has no hit, so the earlier marks are gone and nothing is drawn.
			Assert.Equal("", DrawnSearchMarks);
		}

		[Fact]
		public void AHitRightAfterAnotherIsMarked()
		{
			Search("l");
			// "int count_all();" has l at columns 11 and 12; both adjacent hits are marked.
			Assert.Equal("0:11 0:12", DrawnSearchMarks);
		}

		[Fact]
		public void ChoosingAnotherProjectSearchesIt()
		{
			Search("count");
			vs.Ui(() =>
			{
				// The project chooser is the popup's first owned form. Its selected index 1 is
				// "lib", the project of the mapped file.
				Form chooser = Popup.OwnedForms[0];
				ListBox names = (ListBox)chooser.Controls[0];
				Assert.Equal(new[] { "app", "lib" }, names.Items.Cast<string>());
				Assert.Equal(1, names.SelectedIndex);
				// A new list replaces the old one.
				Popup.SetProjects(new System.Collections.ArrayList { "app", "lib" }, 1);
				Assert.Equal(new[] { "app", "lib" }, names.Items.Cast<string>());
				chooser.Show(Popup);
				// A mouse-up three pixels inside the first row picks "app", hides the chooser and
				// retitles the project column.
				Raise(names, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 3, names.GetItemRectangle(0).Y + 3, 0));
				Assert.False(chooser.Visible);
				Assert.Equal("app [+]", SearchCtrl.PrjHdrText);
			});
			// The project column now lists app's tokens from Counter.cs and Program.cs; account
			// and Counter are part matches.
			Assert.Equal("Count@Program.cs count@Counter.cs count@Program.cs | counts@Program.cs mount@Program.cs | Counter@Counter.cs account@Counter.cs counts@Program.cs",
				Column(CMIdxSearchItemCategory.ISC_CURRENTPRJ));
			Assert.Equal("count@util.cpp | coun@util.cpp | count_all@util.cpp", Column(CMIdxSearchItemCategory.ISC_CURRENTMAP));
		}

		private void ClickToken(CMIdxSearchItemCategory category, string token)
		{
			// Each click follows a fresh search for "count", so only tokens listed for that word
			// can be clicked.
			Search("count");
			vs.Ui(() => Click(SearchCtrl, Item(category, token).TextRect));
		}

		[Fact]
		public void ClickingATokenFillsTheFindWindowWithItsLines()
		{
			ClickToken(CMIdxSearchItemCategory.ISC_CURRENTMAP, "count_all");
			// count_all occurs once in util.cpp, so a single mark remains after the click.
			Assert.Equal(1, SearchMarks);
			Assert.Equal("count_all", vs.Ui(() => Box.Text));
			vs.Ui(() =>
			{
				Assert.Equal(new[] { "int count_all(); / util.cpp (1) / " + util },
					Enumerable.Range(0, 10).Select(FindList.GetItem).TakeWhile(i => i != null).Select(i => i.ItemText + " / " + i.ItemExText + " / " + i.MainTip));
			});

			ClickToken(CMIdxSearchItemCategory.ISC_CURRENTMAP, "count");
			vs.Ui(() =>
			{
				Assert.Same(vs.Package.findControl, vs.Package.FindToolWindow(typeof(CMFindToolWindow), 0, false).Window);
				// Only lines holding the whole token are listed: Counter.cs's "account" line and
				// util.cpp's count_all line are absent.
				Assert.Equal(new[] { "int count; / Counter.cs (4)", "int count = Count(counts); / Program.cs (3)", "int coun = count; / util.cpp (2)" },
					Enumerable.Range(0, 10).Select(FindList.GetItem).TakeWhile(i => i != null).Select(i => i.ItemText + " / " + i.ItemExText));
			});
		}

		[Fact]
		public void ClickingAResultMovesTheEditorToItsLine()
		{
			ClickToken(CMIdxSearchItemCategory.ISC_CURRENTMAP, "count");
			vs.Ui(() =>
			{
				// Only the text of a result opens it; the number before it does nothing.
				Click(FindList, FindList.GetItem(2).NumRect);
				// Clicking the number area of row 2, the Program.cs row, leaves Program.cs active.
				Assert.Equal(program, vs.Active.FullName);
				Click(FindList, FindList.GetItem(0).TextRect);
				Assert.Equal(counter, vs.Active.FullName);
				// Counter.cs (4) is shown one-based, while the caret line is zero-based, so it is
				// 3.
				Assert.Equal(3, vs.Active.CaretLine);
			});
		}
	}
}
