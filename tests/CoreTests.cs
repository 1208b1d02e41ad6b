using System.Collections;
using System.IO;
using BraraVan;
using Lantero.CodeSummarizer.CodeParsers;
using Microsoft.VisualStudio.TextManager.Interop;
using Xunit;

namespace Lantero.CodeSummarizer.Tests
{
	/// <summary>
	/// A CodeFile over text, filled the way getCurrentDocText fills it from a buffer.
	/// </summary>
	static class TextFile
	{
		/// <summary>
		/// CRLF is folded to LF first, so each line break is one character in the stream. Splitting
		/// on LF gives one CodeLine per line, and a text that ends in a newline gets an empty last
		/// line.
		/// </summary>
		public static CodeFile Make(string text, string name)
		{
			CodeFile file = new CodeFile(new Hashtable());
			file.fileInfo = new FileInfo(name);
			file.languageType = CMLanguage.GetFileLanguageType(file.fileInfo.Extension);
			file.strTextStream = text.Replace("\r\n", "\n");
			file.streamCount = file.strTextStream.Length;
			file.StreamToLineMap();
			foreach (string line in file.strTextStream.Split('\n'))
			{
				CodeLine codeLine = new CodeLine();
				codeLine.lineText = line;
				file.textLines.Add(codeLine);
			}
			return file;
		}
	}

	public class CMLanguageTests
	{
		[Fact]
		public void ExtensionGivesLanguageAndHeaderKind()
		{
			Assert.Equal(CMLanguageType.CMLanguageTypeCSharp, CMLanguage.GetFileLanguageType(".cs"));
			// Surrounding spaces and the case of the extension do not matter, and .h counts as
			// C++.
			Assert.Equal(CMLanguageType.CMLanguageTypeCPP, CMLanguage.GetFileLanguageType(" .CPP "));
			Assert.Equal(CMLanguageType.CMLanguageTypeCPP, CMLanguage.GetFileLanguageType(".h"));
			Assert.Equal(CMLanguageType.CMLanguageTypeC, CMLanguage.GetFileLanguageType(".c"));
			Assert.Equal(CMLanguageType.CMLanguageTypeUnKnown, CMLanguage.GetFileLanguageType(".txt"));
			Assert.Equal(CMLanguageType.CMLanguageTypeUnKnown, CMLanguage.GetFileLanguageType(""));
			Assert.True(CMLanguage.IsHeaderFile(".HPP"));
			// An empty extension counts as a header, while .cpp does not.
			Assert.True(CMLanguage.IsHeaderFile(""));
			Assert.False(CMLanguage.IsHeaderFile(".cpp"));
		}

		[Fact]
		public void KeywordsAreLookedUpPerLanguageAndCase()
		{
			// The keyword table is built before any lookup. Lookups are per language and match
			// case: BOOL is a C++ keyword but Bool is not, C has no class, and the VB table gives
			// nothing for if.
			CMLanguage.BuildKeywordHash();
			Assert.Equal(eKeywordId.KEYWORD_CLASS, CMLanguage.LookupKeyword("class", CMLanguageType.CMLanguageTypeCPP));
			Assert.Equal(eKeywordId.KEYWORD_NONE, CMLanguage.LookupKeyword("class", CMLanguageType.CMLanguageTypeC));
			Assert.Equal(eKeywordId.KEYWORD_FOREACH, CMLanguage.LookupKeyword("foreach", CMLanguageType.CMLanguageTypeCSharp));
			Assert.Equal(eKeywordId.KEYWORD_BOOL, CMLanguage.LookupKeyword("BOOL", CMLanguageType.CMLanguageTypeCPP));
			Assert.Equal(eKeywordId.KEYWORD_NONE, CMLanguage.LookupKeyword("Bool", CMLanguageType.CMLanguageTypeCPP));
			Assert.Equal(eKeywordId.KEYWORD_NONE, CMLanguage.LookupKeyword("if", CMLanguageType.CMLanguageTypeVB));
		}

		[Fact]
		public void TagTypesAreNamedPerLanguage()
		{
			// Tag kinds differ per language: C has a class tag while C++ has no method tag, and a
			// kind that a language lacks gets the empty name.
			Assert.True(CMLanguage.HasTagType(CMLanguageType.CMLanguageTypeC, (int)TagType.TT_CLASS));
			Assert.False(CMLanguage.HasTagType(CMLanguageType.CMLanguageTypeCPP, (int)TagType.TT_METHOD));
			Assert.True(CMLanguage.HasTagType(CMLanguageType.CMLanguageTypeCSharp, (int)TagType.TT_METHOD));
			Assert.Equal("class", CMLanguage.GetTagTypeName(TagType.TT_CLASS, CMLanguageType.CMLanguageTypeC));
			Assert.Equal("property", CMLanguage.GetTagTypeName(TagType.TT_PROPERTY, CMLanguageType.CMLanguageTypeCSharp));
			Assert.Equal("", CMLanguage.GetTagTypeName(TagType.TT_PROPERTY, CMLanguageType.CMLanguageTypeCPP));
		}
	}

	public class CodeFileTextTests
	{
		[Fact]
		public void StreamMapsToLinesAndSteps()
		{
			CodeFile file = TextFile.Make("ab\n\ncd\n", "a.cpp");
			Assert.Equal(new[] { 0, 3, 4, 6 }, new[] { file.mapLineToPos[0], file.mapLineToPos[1], file.mapLineToPos[2], file.mapLineToPos[3] });
			CodeStep step = file.GetCodeStep(5, 2);
			Assert.Equal(2, step.nLine);
			Assert.Equal(1, step.nPos);
			Assert.Equal(1, file.GetCodeStep(2, 0).nPos);
			Assert.Equal(-1, file.GetCodeStep(0, 9).nPos);
			Assert.Equal(5, file.GetStreamPos(step));
		}

		[Fact]
		public void StreamTextIsInclusiveOfBothEnds()
		{
			CodeFile file = TextFile.Make("int main()\n{\n}\n", "a.cpp");
			TextSpan span = new TextSpan();
			span.iStartLine = 0; span.iStartIndex = 4; span.iEndLine = 1; span.iEndIndex = 0;
			Assert.Equal("main()\n{", file.GetStreamText(span));
			span.iEndLine = 0; span.iEndIndex = 4;
			Assert.Equal("m", file.GetStreamText(span));
		}

		[Fact]
		public void SearchTextMarksEachHitIgnoringCase()
		{
			CodeFile file = TextFile.Make("Foo foo\nbar\naaaa foO", "a.cs");
			file.SearchText("foo");
			Assert.Equal(3, file.searchMarkList.Count);
			CodeMarker last = (CodeMarker)file.searchMarkList[2];
			Assert.Equal(CMMarkerType.CMMARKER_SEARCHRESULT, last.markType);
			Assert.Equal(2, last.textSpan.iStartLine);
			Assert.Equal(5, last.textSpan.iStartIndex);
			Assert.Equal(7, last.textSpan.iEndIndex);
			Assert.Equal(2, file.GetDocLine(0).codeMarkers.Count);
			// A new search replaces the old list, and hits do not overlap: aaaa holds aa twice,
			// not three times.
			file.SearchText("aa");
			Assert.Equal(2, file.searchMarkList.Count);
		}
	}

	public class FindIdentifierTests
	{
		static ArrayList Find(string text, string name)
		{
			CodeFile file = TextFile.Make(text, "a.cpp");
			CodeParser parser = new CodeParser(file, file.languageType, false);
			parser.SetSearch(true);
			parser.InitParserState(false);
			// The parse runs in search mode over the whole stream, parseEnd being the last
			// character.
			parser.ParserState.parseEnd = file.streamCount - 1;
			ArrayList results;
			parser.FindIdentifier(name, false, out results);
			return results;
		}

		[Fact]
		public void SkipsCommentsStringsAndCharConstants()
		{
			ArrayList hits = Find("x = 1; // x\n/* x */ \"x\" 'x' xx x\n", "x");
			Assert.Equal(2, hits.Count);
			TextSpan second = (TextSpan)hits[1];
			Assert.Equal(1, second.iStartLine);
			Assert.Equal(19, second.iStartIndex);
			Assert.Equal(19, second.iEndIndex);
		}

		[Fact]
		public void ReadsTrigraphsAndFollowsBothBranchesOfIfZero()
		{
			Assert.Equal(2, Find("a??<b??>\n{ }\n", "{").Count);
			ArrayList hits = Find("#if 0\nint y;\n#else\nint y;\n#endif\n#define y 1\ny\n", "y");
			Assert.Equal(new[] { 1, 3, 6 }, new[] { ((TextSpan)hits[0]).iStartLine, ((TextSpan)hits[1]).iStartLine, ((TextSpan)hits[2]).iStartLine });
		}
	}

	public class ListCtrlTests
	{
		[Fact]
		public void AddDeleteAndHitTest()
		{
			using (CMListCtrl list = new CMListCtrl())
			{
				list.Size = new System.Drawing.Size(300, 200);
				CMListItem first = new CMListItem();
				first.ItemText = "first";
				CMListItem second = new CMListItem();
				second.ItemText = "second";
				second.Type = CMListItemType.LIT_FUNCTION;
				list.AddItem(first, false);
				list.AddItem(second, false);
				Assert.Same(second, list.GetItem(1));
				// GetItem past the last item gives null.
				Assert.Null(list.GetItem(2));
				int part;
				System.Drawing.RectangleF text = second.TextRect;
				Assert.Equal(1, list.LineHitTest(System.Drawing.Point.Round(new System.Drawing.PointF(text.X + 1, text.Y + 1)), out part));
				Assert.Equal(3, part);
				Assert.Equal(-1, list.LineHitTest(new System.Drawing.Point(5, 1000), out part));
				// Deleting the first item moves the second to index 0.
				list.DeleteItem(first, false);
				Assert.Same(second, list.GetItem(0));
			}
		}
	}
}
