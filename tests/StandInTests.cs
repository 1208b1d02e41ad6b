/*
 * Drives package pieces through a Host started over sample files written under one shared temp
 * folder. The tests cover a menu command that opens the main tool window, the project table built
 * from the host's files, and how CheckTextDocView looks up an open file's view and buffer. Each
 * test starts its own Host from the files it writes. The folder has a fixed name and is never
 * deleted, so Sample overwrites files left by earlier runs.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Lantero.CodeSummarizer.CommonUtils;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using StandIn;
using Xunit;

namespace Lantero.CodeSummarizer.Tests
{
	/// <summary>
	/// The package, driven in this process through the stand-in for Visual Studio (stubs/VisualStudio).
	/// </summary>
	public class StandInTests
	{
		private static readonly string dir = Path.Combine(Path.GetTempPath(), "lantero-standin-tests");

		private static string Sample(string name, string text)
		{
			string path = Path.Combine(dir, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// WriteAllText replaces any file of the same name left in the shared folder.
			File.WriteAllText(path, text);
			return path;
		}

		[Fact]
		public void ViewMenuCommandShowsTheCodeSummarizerWindow()
		{
			Host vs = Host.Start(Sample("app/Program.cs", "class Program\n{\n}\n"));
			Assert.Null(vs.Exec(257));
			vs.Ui(() =>
			{
				ToolWindowPane pane = vs.Package.FindToolWindow(typeof(MainToolWindow), 0, false);
				Assert.Equal("Code Summarizer Window", pane.Caption);
				// The pane's window is the very control the package keeps in mainControl.
				Assert.Same(vs.Package.mainControl, pane.Window);
				Assert.True(vs.Package.mainControl.Visible);
			});
		}

		[Fact]
		public void ProjectTableHoldsEachProjectWithItsIndexableFiles()
		{
			string program = Sample("app/Program.cs", "class Program\n{\n}\n");
			string cpp = Sample("lib/util.cpp", "int square(int x)\n{\n\treturn x * x;\n}\n");
			string h = Sample("lib/util.h", "int square(int x);\n");
			Host vs = Host.Start(program, cpp, h, Sample("lib/notes.md", "notes\n"));

			Hashtable table = vs.Ui(() => new ProjectsInfo().GetProjectTable());

			Assert.Equal(new[] { "app", "lib" }, table.Keys.Cast<string>().OrderBy(k => k));
			ProjectEntry lib = (ProjectEntry)table["lib"];
			Assert.Equal(Path.Combine(dir, "lib", "lib.vcxproj"), lib.FilePath);
			// notes.md was given to the host but is missing from lib's TextFiles, so only the .cpp
			// and .h files count as indexable; keys are full paths.
			Assert.Equal(new[] { cpp, h }, lib.TextFiles.Keys.Cast<string>().OrderBy(k => k));
			// An entry's Name is the bare file name, not the path used as its key.
			Assert.Equal("util.h", ((FileEntry)lib.TextFiles[h]).Name);
			Assert.Equal(new[] { program }, ((ProjectEntry)table["app"]).TextFiles.Keys.Cast<string>());
		}

		[Fact]
		public void CheckTextDocViewFindsTheViewAndBufferOfAnOpenFile()
		{
			string program = Sample("app/Program.cs", "class Program\n{\n}\n");
			string cpp = Sample("lib/util.cpp", "int square(int x)\n{\n\treturn x * x;\n}\n");
			Host vs = Host.Start(program, cpp);
			vs.Ui(() =>
			{
				IVsTextLines buffer;
				// The CodeFile is built over an empty table only to call CheckTextDocView; the
				// view and buffer it returns must be the host document's own objects.
				IVsTextView view = new CodeFile(new Hashtable()).CheckTextDocView(cpp, out buffer);
				Doc doc = vs.Docs.Find(d => d.FullName == cpp);
				Assert.Same(doc.View, view);
				Assert.Same(doc.Buffer, buffer);
			});
		}

		[Fact]
		public void CheckTextDocViewFindsNothingForAFileNotOpen()
		{
			Host vs = Host.Start(Sample("app/Program.cs", "class Program\n{\n}\n"));
			vs.Ui(() =>
			{
				IVsTextLines buffer;
				// Other.cs was never written or given to the host, so both the returned view and
				// the out buffer are null.
				Assert.Null(new CodeFile(new Hashtable()).CheckTextDocView(Path.Combine(dir, "app", "Other.cs"), out buffer));
				Assert.Null(buffer);
			});
		}
	}
}
