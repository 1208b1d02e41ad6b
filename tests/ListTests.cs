using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraraVan;
using StandIn;
using Xunit;
using static Lantero.CodeSummarizer.Tests.MapTests;

namespace Lantero.CodeSummarizer.Tests
{
	/// <summary>
	/// The window's lists and the collection, through the toolbar commands of the stand-in.
	/// </summary>
	public class ListTests
	{
		private const string Util = "int square(int x)\n{\n\treturn x * x;\n}\n\nint cube(int x)\n{\n\treturn x * square(x);\n}\n";

		/// <summary>
		/// Reads items until GetItem gives null, at most 50. Items of the given type lose their
		/// type prefix: cube with extra text 6 reads "cube 6".
		/// </summary>
		private static string[] Texts(MainControl map, CMListItemType? type = null)
		{
			return Enumerable.Range(0, 50).Select(i => map.listCtrl.GetItem(i)).TakeWhile(item => item != null)
				.Select(item => (type != null && item.Type == type ? "" : item.Type + " ") + item.ItemText + (item.ItemExText.Length > 0 ? " " + item.ItemExText : "")).ToArray();
		}

		// The window stays between tests: favorites of files mapped before would join the collection.
		private static void ClearFavorites(MainControl map)
		{
			foreach (CodeFile file in map.theCodeFiles.Values)
				file.favoriteList.Clear();
		}

		private static void Click(MainControl map, int index)
		{
			RectangleF rect = map.listCtrl.GetItem(index).TextRect;
			// Clicks 2 pixels inside the item's text.
			Raise(map.listCtrl, "OnMouseClick", MouseButtons.Left, new Point((int)rect.X + 2, (int)rect.Y + 2));
		}

		[Fact]
		public void OpenDocumentsListsTheEditorsFilesAndMapsTheClickedOne()
		{
			MainControl map;
			string util = Sample("l1/util.cpp", Util);
			Host vs = Map(out map, Sample("l1/Shapes.cs", Shapes), util);
			// Exec gives null when the command ran without throwing.
			Assert.Null(vs.Exec(304));
			vs.Ui(() =>
			{
				Assert.Equal(new[] { "Shapes.cs", "util.cpp" }, Texts(map, CMListItemType.LIT_OPENDOCUMENT));
				Assert.Equal(util, map.listCtrl.GetItem(1).MainTip);
				// Clicking the second document maps util.cpp, whose functions then fill funcList.
				Click(map, 1);
				Assert.Equal(util, map.theCodeFile.fileInfo.FullName);
				Assert.Equal(new[] { "cube", "square" }, map.theCodeFile.funcList.Cast<CMCodeElement>().Select(f => f.Name));
			});
		}

		[Fact]
		public void FunctionListIsSortedAndGoesToTheClickedFunction()
		{
			MainControl map;
			Host vs = Map(out map, Sample("l2/util.cpp", Util));
			Assert.Null(vs.Exec(336));
			vs.Ui(() =>
			{
				Assert.Equal(new[] { "cube 6", "square 1" }, Texts(map, CMListItemType.LIT_FUNCTION));
				Click(map, 0);
				Assert.Equal(5, map.theCodeView.currentLineIndex);
				Assert.Equal(5, vs.Docs[0].CaretLine);
			});
		}

		[Fact]
		public void MarkerListShowsBookmarksBreakpointsAndMarkedWords()
		{
			MainControl map;
			string util = Sample("l3/util.cpp", Util);
			Host vs = Map(out map, util);
			vs.Ui(() =>
			{
				vs.Docs[0].SetCaret(7, 13);
				vs.Docs[0].ToggleBookmark();
				vs.Dte.ToggleBreakpoint(util, 3);
			});
			// The expected list holds the bookmark, then the breakpoint, then the marked-word
			// lines.
			Assert.Null(vs.Exec(309));
			Assert.Null(vs.Exec(352));
			vs.Ui(() => Assert.Equal(new[] { "LIT_BOOKMARK return x * square(x); 8", "LIT_BREAKPOINT return x * x; 3",
				"LIT_CURSELECTION int square(int x) 1", "LIT_CURSELECTION return x * square(x); 8" }, Texts(map)));
			// A bookmark toggled from the map's margin refreshes the showing list.
			vs.Ui(() => Raise(map.mapControl, "OnMouseDown", MouseButtons.Left, LinePoint(map, 0, 3)));
			WaitFor(vs, () => Texts(map)[0] == "LIT_BOOKMARK int square(int x) 1");
		}

		[Fact]
		public void FavoritesOfTwoFilesMakeACollectionThatLeadsBack()
		{
			MainControl map;
			string shapes = Sample("l4/Shapes.cs", Shapes);
			Host vs = Map(out map, Sample("l4/util.cpp", Util), shapes);
			vs.Ui(() =>
			{
				ClearFavorites(map);
				// A right-click on a function's first line makes the function a favorite; on a
				// favorite it removes it.
				Raise(map.mapControl, "OnMouseDown", MouseButtons.Right, LinePoint(map, 0, 30));
				Raise(map.mapControl, "OnMouseDown", MouseButtons.Right, LinePoint(map, 7, 30));
				Raise(map.mapControl, "OnMouseDown", MouseButtons.Right, LinePoint(map, 2, 30));
				Raise(map.mapControl, "OnMouseDown", MouseButtons.Right, LinePoint(map, 2, 30));
				Assert.Equal(new[] { "LIT_FUNCTION int square(int x) 1", "LIT_SINGLELINE return x * square(x); 8" }, Texts(map));
				map.MapFile(2, shapes);
				Raise(map.mapControl, "OnMouseDown", MouseButtons.Right, LinePoint(map, 12, 30));
			});
			Assert.Null(vs.Exec(320));
			vs.Ui(() => Assert.Equal(new[] { "return area; 13" }, Texts(map, CMListItemType.LIT_SINGLELINE)));

			Assert.Null(vs.Exec(368));
			vs.Ui(() =>
			{
				CodeFile collection = map.theCodeFile;
				Assert.True(collection.bIsCollection);
				Assert.Equal(new[] { "Shapes.cs 12", "util.cpp 0", "util.cpp 1", "util.cpp 2", "util.cpp 3", "util.cpp 7" },
					collection.textLines.Cast<CodeLine>().Select(l => l.origFileName + " " + l.origLineIndex));
				Assert.StartsWith("\t\t\treturn area;\nint square(int x)\n{\n", collection.strTextStream);
				Assert.Equal(new[] { "square" }, collection.funcList.Cast<CMCodeElement>().Select(f => f.Name));
				Assert.Equal(new[] { "return area; Shapes.cs 13", "int square(int x) util.cpp 1", "return x * square(x); util.cpp 8" }, Texts(map, CMListItemType.LIT_SINGLELINE).Select(t => t.Replace("LIT_FUNCTION ", "")));
				Click(map, 2);
				Assert.Equal(5, map.theCodeView.currentLineIndex);
				Assert.Equal("util.cpp", System.IO.Path.GetFileName(vs.Dte.Object.ActiveDocument.FullName));
				Assert.Equal(7, vs.Docs.Find(d => d.FullName.EndsWith("util.cpp")).CaretLine);
			});
		}

		[Fact]
		public void CollectionWithoutFavoritesIsEmptyAndSaysSo()
		{
			MainControl map;
			Host vs = Map(out map, Sample("l5/util.cpp", Util));
			vs.Ui(() =>
			{
				ClearFavorites(map);
				// With no favorites the collection has no lines, and the list says so in its first
				// item.
				map.ShowCollection();
				Assert.Equal(0, map.theCodeFile.GetLineCount());
				Assert.StartsWith("No favorites", map.listCtrl.GetItem(0).ItemText);
			});
		}
	}
}
