/*
 * Checks the code parsers on text alone: Load builds a CodeFile from a string, with its stream,
 * its stream-to-line map, one CodeLine per line, a file name for the extension and a language
 * type. Parse then runs ParseCodeBlocks. Tree and Render print the resulting element tree
 * depth-first, one line per element and two spaces per level, so each test compares the whole
 * model with a single string. Samples cover C#, C++, C, Java and an unknown language, preprocessor
 * branches, and trigraph reading through CPPGetChar.
 */
using System.Collections;
using System.IO;
using System.Text;
using Lantero.CodeSummarizer.CodeParsers;
using Xunit;

namespace Lantero.CodeSummarizer.Tests
{
	public class ParserTests
	{
		/// <summary>
		/// Fills the fields a parse reads, in this order: raw stream and length, stream-to-line
		/// map, then lines. The text is split on '\n' only, so a '\r' would stay in each line's
		/// text; for that reason the C# sample is normalized before loading.
		/// </summary>
		static CodeFile Load(string text, string ext, CMLanguageType lang)
		{
			CodeFile file = new CodeFile(new Hashtable());
			file.strTextStream = text;
			file.streamCount = text.Length;
			file.StreamToLineMap();
			foreach (string line in text.Split('\n'))
			{
				CodeLine codeLine = new CodeLine();
				codeLine.lineText = line;
				file.textLines.Add(codeLine);
			}
			file.fileInfo = new FileInfo("sample" + ext);
			file.languageType = lang;
			return file;
		}

		static CodeFile Parse(string text, string ext, CMLanguageType lang)
		{
			CodeFile file = Load(text, ext, lang);
			file.ParseCodeBlocks(null);
			return file;
		}

		// One line per element: type, name, full name, span (0-based line:column), then its tags.
		static string Tree(CMCodeElement parent)
		{
			StringBuilder sb = new StringBuilder();
			Render(sb, parent, "");
			return sb.ToString();
		}

		static void Render(StringBuilder sb, CMCodeElement parent, string indent)
		{
			foreach (CMCodeElement e in parent.codeElements)
			{
				// Substring(11) drops the 11-character prefix of the element type name, so
				// cmCMElementClass prints as Class. A span prints as
				// startLine:startIndex-endLine:endIndex.
				sb.AppendFormat("{0}{1} {2} [{3}] {4}:{5}-{6}:{7}{8}\n", indent, e.Type.ToString().Substring(11), e.Name, e.FullName,
					e.textSpan.iStartLine, e.textSpan.iStartIndex, e.textSpan.iEndLine, e.textSpan.iEndIndex, Tags(e));
				Render(sb, e, indent + "  ");
			}
		}

		static string Tags(CMCodeElement e)
		{
			// Every tag adds a leading space, so an element without tags prints nothing after its
			// span. Each tag type name loses its first three characters.
			string s = "";
			foreach (CodeTag tag in e.tagList)
				s += " " + tag.Name + ":" + tag.Type.ToString().Substring(3);
			return s;
		}

		/// <summary>
		/// A verbatim string, with doubled quotes standing for one. Its line breaks follow the
		/// source file, which is why the tests replace CRLF with '\n'. Index 0 is the using line,
		/// so the namespace starts at index 2.
		/// </summary>
		const string CSharpSample =
@"using System;

namespace Demo.App
{
    public class Shape
    {
        private int count, limit = 2;

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        [Obsolete(""old"")]
        public void Run(string[] items, int max)
        {
            int total = 0;
            Action bump = () => { total++; };
            for (int i = 0; i < max; i++) { total += i; }
            foreach (var item in items)
            {
                if (item == null) { continue; }
                else if (item.Length > 3) { total++; }
                else { total--; }
            }
            switch (total) { case 1: break; default: total = 0; break; }
            try { total = new Shape { count = 1 }.count; }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
            finally { total = 0; }
        }
    }

    class Helper<T> where T : class
    {
        static string Name(string s) => s;
    }
}
";

		[Fact]
		public void CSharpFileGivesNamespacesClassesMembersAndBlocks()
		{
			// Spans start on the declaration line, after any attribute line, and end at the
			// closing brace's column. For example, the for loop on index 19 starts at column 12,
			// and its '}' lies 44 characters further on, at 56.
			CodeFile file = Parse(CSharpSample.Replace("\r\n", "\n"), ".cs", CMLanguageType.CMLanguageTypeCSharp);

			// The attribute, the lambda and the object initializer make no element.
			Assert.Equal("Namespace Demo.App [Demo.App] 2:0-37:0\n" +
				"  Class Shape [Demo.App.Shape] 4:4-31:4 count:FIELD limit:FIELD\n" +
				"    Property Count [Demo.App.Shape.Count] 8:8-12:8\n" +
				"      GetBlock get [get] 10:12-10:32\n" +
				"      SetBlock set [set] 11:12-11:33\n" +
				"    Function Run [Demo.App.Shape.Run] 15:8-30:8 items:LOCAL max:LOCAL total:LOCAL bump:LOCAL\n" +
				"      ForBlock for [for] 19:12-19:56 i:LOCAL\n" +
				"      ForEachBlock foreach [foreach] 20:12-25:12 item:LOCAL\n" +
				"        IfBlock if [if] 22:16-22:46\n" +
				"        ElseIfBlock else if [else if] 23:16-23:53\n" +
				"        ElseBlock else [else] 24:16-24:32\n" +
				"      SwitchBlock switch [switch] 26:12-26:71\n" +
				"      TryBlock try [try] 27:12-27:57\n" +
				"      CatchBlock catch [catch] 28:12-28:66 ex:LOCAL\n" +
				"      FinallyBlock finally [finally] 29:12-29:33\n" +
				"  Class Helper [Demo.App.Helper] 33:4-36:4\n" +
				"    Function Name [Demo.App.Helper.Name] 35:8-35:41 s:LOCAL\n", Tree(file.GetCodeModel()));
		}

		[Fact]
		public void HashingGivesEachLineItsInnermostElementAndListsEveryFunction()
		{
			// Only Load runs here, so fillCodeModelForCollection builds the model itself before
			// giving each line its innermost element and function.
			CodeFile file = Load(CSharpSample.Replace("\r\n", "\n"), ".cs", CMLanguageType.CMLanguageTypeCSharp);

			file.fillCodeModelForCollection();

			string funcs = "";
			foreach (CMCodeElement e in file.funcList)
				funcs += e.Name + " ";
			// funcList is in name order across both classes, and the property Count counts as a
			// function.
			Assert.Equal("Count Name Run ", funcs);
			// Index 1 is the blank line before the namespace, inside no element. Index 6 holds the
			// fields directly inside Shape.
			Assert.Null(file.GetDocLine(1).insideCodeElement);
			Assert.Equal(CMElementType.cmCMElementClass, file.GetDocLine(6).insideCodeElement.Type);
			Assert.Equal(CMElementType.cmCMElementGetBlock, file.GetDocLine(10).insideCodeElement.Type);
			CodeLine inFor = file.GetDocLine(19);
			Assert.Equal(CMElementType.cmCMElementForBlock, inFor.insideCodeElement.Type);
			// The for loop is four levels deep: namespace, class, Run and the loop. Its parent,
			// Run, is also the line's function.
			Assert.Equal(4, inFor.codeModelLevel);
			Assert.Equal("Run", inFor.insideOfFunction.Name);
			Assert.Same(inFor.insideOfFunction, inFor.insideCodeElement.Parent);
		}

		[Fact]
		public void CppFileFollowsOneBranchWhenBothOpenABrace()
		{
			string text =
				"namespace geo {\n" +
				"class Shape {\n" +
				"public:\n" +
				"    Shape() : area(0), pts{1, 2} {}\n" +
				"    double Area() const { return area; }\n" +
				"    void Grow(int by);\n" +
				"private:\n" +
				"    double area;\n" +
				"};\n" +
				"}\n" +
				"void geo::Shape::Grow(int by)\n" +
				"{\n" +
				"    auto add = [this](int v) { area += v; };\n" +
				"    add(by);\n" +
				"}\n" +
				"struct Point { int x, y; } origin = { 0, 0 };\n" +
				"#if 0\n" +
				"int Old(int x) {\n" +
				"#else\n" +
				"int New(int x) {\n" +
				"#endif\n" +
				"    return x;\n" +
				"}\n" +
				"#ifdef WIN32\n" +
				"template <typename T> T Plat(T a) {\n" +
				"#else\n" +
				"template <typename T> T Plat(T a, T b) {\n" +
				"#endif\n" +
				"    return a;\n" +
				"}\n" +
				"extern \"C\" {\n" +
				"int api(void);\n" +
				"int impl(void) { return 0; }\n" +
				"}\n";

			// The class span ends at 8:0, the "};" line. The in-class prototype and the data
			// member become tags of Shape. Grow, defined later with a qualified name, is a
			// top-level function whose full name keeps the qualification.
			CodeFile file = Parse(text, ".cpp", CMLanguageType.CMLanguageTypeCPP);

			// #if 0 gives its #else branch; #ifdef its first; the lambda, the brace initializer and
			// extern "C" make no element.
			Assert.Equal(
				"Namespace geo [geo] 0:0-9:0\n" +
				"  Class Shape [geo::Shape] 1:0-8:0 Grow:PROTOTYPE area:MEMBER\n" +
				"    Function Shape [geo::Shape::Shape] 3:4-3:34\n" +
				"    Function Area [geo::Shape::Area] 4:4-4:39\n" +
				"Function Grow [geo::Shape::Grow] 10:0-14:0 by:LOCAL add:LOCAL\n" +
				"Struct Point [Point] 15:0-15:25 x:MEMBER y:MEMBER\n" +
				"Function New [New] 19:0-22:0 x:LOCAL\n" +
				"Function Plat [Plat] 24:0-29:0 a:LOCAL\n" +
				"Function impl [impl] 32:0-32:27\n", Tree(file.GetCodeModel()));
			// Tags at file scope sit on the code model itself: origin comes from the struct's
			// declarator, and api comes from a prototype inside extern "C".
			Assert.Equal(" origin:VARIABLE api:PROTOTYPE", Tags(file.GetCodeModel()));
		}

		[Fact]
		public void CFileReadsKnrAndPrototypeDeclarations()
		{
			string text =
				"int proto(int a, char *b);\n" +
				"extern int flag;\n" +
				"typedef struct { int w, h; } Size;\n" +
				"typedef int (*cmp_fn)(const void *, const void *);\n" +
				"int knr(a, b)\n" +
				"int a;\n" +
				"char *b;\n" +
				"{\n" +
				"    int local = a;\n" +
				"    (void)b;\n" +
				"    return local;\n" +
				"}\n" +
				"static int\n" +
				"modern(int n, const char *name)\n" +
				"{\n" +
				"    while (n--) { puts(name); }\n" +
				"    do { n++; } while (n < 3);\n" +
				"    return n;\n" +
				"}\n";

			// knr's old-style parameter declarations between header and body give LOCAL tags, as
			// modern's parameters do. The anonymous typedef struct is named by its typedef, Size.
			// The one-line declarations make no element.
			CodeFile file = Parse(text, ".c", CMLanguageType.CMLanguageTypeC);

			Assert.Equal(
				"Struct Size [Size] 2:0-2:27 w:MEMBER h:MEMBER\n" +
				"Function knr [knr] 4:0-11:0 a:LOCAL b:LOCAL local:LOCAL\n" +
				"Function modern [modern] 12:0-18:0 n:LOCAL name:LOCAL\n" +
				"  WhileBlock while [while] 15:4-15:30\n" +
				"  DoWhileBlock do [do] 16:4-16:14\n", Tree(file.GetCodeModel()));
			// File-level tags sit on the code model, which spans the whole file.
			Assert.Equal(" proto:PROTOTYPE flag:EXTERN_VARIABLE Size:TYPEDEF cmp_fn:TYPEDEF", Tags(file.GetCodeModel()));
			// The model ends at index 19, the empty entry after the final '\n', one past the last
			// '}' at 18.
			Assert.Equal(19, file.GetCodeModel().textSpan.iEndLine);
		}

		[Fact]
		public void UnbalancedBranchRestartsInBraceModeWithoutDuplicates()
		{
			// The '{' inside #if FOO has no partner, so the braces never balance. The result must
			// still list b once, beside a and not inside it.
			string text =
				"int a(void)\n" +
				"{\n" +
				"#if FOO\n" +
				"    {\n" +
				"#endif\n" +
				"    return 2;\n" +
				"}\n" +
				"int b(void)\n" +
				"{\n" +
				"    return 3;\n" +
				"}\n";

			CodeFile file = Parse(text, ".c", CMLanguageType.CMLanguageTypeC);

			// The first pass nests b in a and ends with a block open; the second reads the '}' in
			// column 0 as the end of a.
			Assert.Equal(
				"Function a [a] 0:0-6:0\n" +
				"  BraceBlock  [] 3:4-6:0\n" +
				"Function b [b] 7:0-10:0\n", Tree(file.GetCodeModel()));
		}

		[Fact]
		public void UnknownLanguageGivesPlainBraceBlocks()
		{
			// With an unknown language only brace pairs are reported, each with an empty name and
			// starting at its '{' column: 14 on index 0, 9 on index 1 and 8 on index 3.
			CodeFile file = Parse("function f(a) {\n  if (a) { g(); }\n}\nvar o = { k: 1 };\n", ".js", CMLanguageType.CMLanguageTypeUnKnown);

			Assert.Equal(
				"BraceBlock  [] 0:14-2:0\n" +
				"  BraceBlock  [] 1:9-1:16\n" +
				"BraceBlock  [] 3:8-3:15\n", Tree(file.GetCodeModel()));
		}

		[Fact]
		public void JavaFileGivesEnumsMethodsAndFinally()
		{
			string text =
				"public class Main extends Base implements Runnable, Comparable<Main> {\n" +
				"    enum Kind { A, B }\n" +
				"    @Override\n" +
				"    public void run() throws Exception {\n" +
				"        try { go(); } finally { stop(); }\n" +
				"    }\n" +
				"}\n";

			// The extends and implements clauses, the generic argument, the annotation and the
			// throws clause leave the names and spans as shown. Full names join with '.', and enum
			// constants become ENUMERATOR tags.
			CodeFile file = Parse(text, ".java", CMLanguageType.CMLanguageTypeJava);

			Assert.Equal(
				"Class Main [Main] 0:0-6:0\n" +
				"  Enum Kind [Main.Kind] 1:4-1:21 A:ENUMERATOR B:ENUMERATOR\n" +
				"  Function run [Main.run] 3:4-5:4\n" +
				"    TryBlock try [try] 4:8-4:20\n" +
				"    FinallyBlock finally [finally] 4:22-4:40\n", Tree(file.GetCodeModel()));
		}

		[Fact]
		public void OneCharacterDirectiveDoesNotEndTheParse()
		{
			// The first line is a directive of one character. Parsing must go on past it and still
			// find f on index 1.
			CodeFile file = Parse("# 1 \"x.c\"\nint f(void) { return 0; }\n", ".c", CMLanguageType.CMLanguageTypeC);

			Assert.Equal("Function f [f] 1:0-1:24\n", Tree(file.GetCodeModel()));
		}

		[Fact]
		public void QuestionMarksThatAreNoTrigraphComeBackOneByOne()
		{
			// Two '?' before no trigraph character, and a '?' after a backslash.
			foreach (string text in new[] { "a ?? b", "a \\? b" })
			{
				// Each text is read one character at a time through CPPGetChar, which must return
				// each '?' as itself rather than fold it into a trigraph.
				CodeFile file = Load(text, ".cs", CMLanguageType.CMLanguageTypeCSharp);
				CodeParser parser = new CodeParser(file, CMLanguageType.CMLanguageTypeCSharp, false);
				// parseEnd is the last valid stream index, so reading stops after the final
				// character.
				parser.ParserState.parseEnd = file.streamCount - 1;

				string read = "";
				// The loop reads one character more than the text holds, and that extra read must
				// return -1, shown as '$'.
				for (int i = 0; i <= text.Length; i++)
				{
					int c = parser.CPPGetChar();
					read += c == -1 ? "$" : ((char)c).ToString();
				}
				Assert.Equal(text + "$", read);
			}
		}
	}
}
