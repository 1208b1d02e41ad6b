/*
 * Tests for IndexingManager's background indexing and its searches over a small solution written
 * to a temporary directory, and for Indexer.FindInFile and the TstDictionary tree. Each test gets
 * a new MainControl whose project table holds App (a.cs, b.cs) and Lib (c.cpp); StartAndWait
 * starts indexing and joins the indexing thread, so searches run on a finished index. A search
 * fills three lists: exact matches ignoring case, near neighbours, and longer words that hold the
 * searched one. Hits and Keys turn results into strings so that whole lists compare at once.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Lantero.CodeSummarizer.CodeIndexer;
using Lantero.CodeSummarizer.CommonUtils;
using Lantero.CodeSummarizer.FormItems;
using Lantero.CodeSummarizer.Tst;
using Microsoft.Win32;
using Xunit;

namespace Lantero.CodeSummarizer.Tests
{
	public class IndexingTests : IDisposable
	{
		/// <summary>
		/// A fresh directory per test instance, removed with its files in Dispose.
		/// </summary>
		private string dir = Path.Combine(Path.GetTempPath(), "idx-" + Path.GetRandomFileName());
		private MainControl control;
		private string aPath, bPath, cPath;

		public IndexingTests()
		{
			Directory.CreateDirectory(dir);
			// a.cs holds count and Count exactly, counts and mount one letter off, and Recount and
			// counts containing count; b.cs adds COUNT and account, c.cpp adds count_all and coun.
			aPath = Write("a.cs", "int count = Count(x);\nint mount = Recount(counts);\n");
			bPath = Write("b.cs", "void COUNT() { account++; }\n");
			cPath = Write("c.cpp", "count_all(); cunt; coun;\n");
			control = new MainControl();
			control.theProjectTable = new Hashtable();
			AddProject("App", aPath, bPath);
			AddProject("Lib", cPath);
		}

		public void Dispose()
		{
			control.Dispose();
			Directory.Delete(dir, true);
		}

		private string Write(string name, string text)
		{
			string path = Path.Combine(dir, name);
			File.WriteAllText(path, text);
			return path;
		}

		private void AddProject(string name, params string[] files)
		{
			ProjectEntry prj = new ProjectEntry();
			prj.Name = name;
			prj.FilePath = Path.Combine(dir, name + ".csproj");
			foreach (string file in files)
				prj.TextFiles.Add(file, new FileEntry() { Name = Path.GetFileName(file), FilePath = file });
			control.theProjectTable.Add(name, prj);
		}

		private static void StartAndWait(IndexingManager manager)
		{
			manager.Start();
			// The private indexingThread field is read by reflection and joined; a join that
			// outlasts 10 seconds fails the test.
			Thread thread = (Thread)typeof(IndexingManager).GetField("indexingThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
			Assert.True(thread.Join(10000));
		}

		// "token@file" for each hit, sorted, so hashtable order does not matter.
		private static string Hits(ArrayList items)
		{
			return string.Join(" ", items.Cast<SearchResultItem>().Select(i => i.Token + "@" + Path.GetFileName(i.FilePath)).OrderBy(s => s, StringComparer.Ordinal));
		}

		private static string Keys(ICollection entries)
		{
			// Nothing is sorted here: the tests expect the tree to give its keys in ordinal order,
			// e.g. Mount before coUnt2 before coun.
			return string.Join(" ", entries.Cast<DictionaryEntry>().Select(e => (string)e.Key));
		}

		[Fact]
		public void SearchFileAfterIndexing()
		{
			IndexingManager manager = new IndexingManager(control);
			StartAndWait(manager);
			ArrayList exact = new ArrayList(), near = new ArrayList(), part = new ArrayList();
			Assert.True(manager.SearchFile(aPath, "count", exact, near, part));
			// counts is both near, one letter added, and partial, holding count; Recount is only
			// partial.
			Assert.Equal("Count@a.cs count@a.cs", Hits(exact));
			Assert.Equal("counts@a.cs mount@a.cs", Hits(near));
			Assert.Equal("Recount@a.cs counts@a.cs", Hits(part));
		}

		[Fact]
		public void TheInstallDirIsReadWithoutWritingTheRegistry()
		{
			const string key = @"SOFTWARE\Microsoft\VisualStudio\8.0\Packages\{224ad1aa-7b93-4a27-a74a-44e45c0576d0}";
			// An empty key holds no installation: it is what a lookup that wrote the registry leaves.
			using (RegistryKey left = Registry.LocalMachine.OpenSubKey(key))
				if (left != null && left.ValueCount == 0)
					Registry.LocalMachine.DeleteSubKey(key);
			bool bRegistered = Registry.LocalMachine.OpenSubKey(key) != null;
			IndexingManager manager = new IndexingManager(control);
			// Building the manager must leave the key as it was; without an installation
			// installDir is empty.
			Assert.Equal(bRegistered, Registry.LocalMachine.OpenSubKey(key) != null);
			if (!bRegistered)
				Assert.Equal("", manager.installDir);
		}

		[Fact]
		public void SearchFileBeforeIndexingOrOfUnknownFile()
		{
			IndexingManager manager = new IndexingManager(control);
			ArrayList exact = new ArrayList(), near = new ArrayList(), part = new ArrayList();
			// Before indexing SearchFile reports false; afterwards a file outside every project
			// gives true with all three lists empty.
			Assert.False(manager.SearchFile(aPath, "count", exact, near, part));
			StartAndWait(manager);
			Assert.True(manager.SearchFile(Path.Combine(dir, "other.cs"), "count", exact, near, part));
			Assert.Empty(exact);
			Assert.Empty(near);
			Assert.Empty(part);
		}

		[Fact]
		public void SearchProjectAndUnknownProject()
		{
			IndexingManager manager = new IndexingManager(control);
			StartAndWait(manager);
			ArrayList exact = new ArrayList(), near = new ArrayList(), part = new ArrayList();
			Assert.True(manager.SearchProject("App", "count", exact, near, part));
			// App spans a.cs and b.cs, so COUNT and account from b.cs join, while c.cpp of Lib
			// stays out.
			Assert.Equal("COUNT@b.cs Count@a.cs count@a.cs", Hits(exact));
			Assert.Equal("counts@a.cs mount@a.cs", Hits(near));
			Assert.Equal("Recount@a.cs account@b.cs counts@a.cs", Hits(part));
			ArrayList none = new ArrayList();
			// An unknown project gives false and adds nothing to the lists.
			Assert.False(manager.SearchProject("Nothing", "count", none, none, none));
			Assert.Empty(none);
		}

		[Fact]
		public void SearchSolution()
		{
			IndexingManager manager = new IndexingManager(control);
			StartAndWait(manager);
			ArrayList exact = new ArrayList(), near = new ArrayList(), part = new ArrayList();
			Assert.True(manager.SearchSolution("count", exact, near, part));
			Assert.Equal("COUNT@b.cs Count@a.cs count@a.cs", Hits(exact));
			// The solution adds c.cpp: coun is near and count_all partial, but the word that drops
			// the inner o of count is not near.
			Assert.Equal("coun@c.cpp counts@a.cs mount@a.cs", Hits(near));
			Assert.Equal("Recount@a.cs account@b.cs count_all@c.cpp counts@a.cs", Hits(part));
		}

		[Fact]
		public void StartAgainIndexesANewTable()
		{
			IndexingManager manager = new IndexingManager(control);
			StartAndWait(manager);
			// The second Start reads the new project table, so d.cs becomes searchable.
			control.theProjectTable = new Hashtable();
			string dPath = Write("d.cs", "int total;\n");
			AddProject("Next", dPath);
			StartAndWait(manager);
			ArrayList exact = new ArrayList(), near = new ArrayList(), part = new ArrayList();
			Assert.True(manager.SearchSolution("total", exact, near, part));
			Assert.Equal("total@d.cs", Hits(exact));
		}

		[Fact]
		public void FindInFileGivesLinesWithTheWholeToken()
		{
			string path = Write("f.cs", "a = count;\nb = counter; c = Count;\n  count(count);\n");
			ArrayList found = new Indexer().FindInFile(path, "count");
			Assert.Equal(2, found.Count);
			FindResultItem first = (FindResultItem)found[0], second = (FindResultItem)found[1];
			Assert.Equal(new object[] { "count", path, 1, "a = count;" }, new object[] { first.Word, first.FilePath, first.LineNum, first.LineText });
			Assert.Equal(new object[] { 3, "  count(count);" }, new object[] { second.LineNum, second.LineText });
			Assert.Empty(new Indexer().FindInFile(Path.Combine(dir, "missing.cs"), "count"));
		}

		private static TstDictionary Tree(params string[] keys)
		{
			TstDictionary tree = new TstDictionary();
			// Each key's value is its length, so a match can be checked by its value.
			foreach (string key in keys)
				tree.Add(key, key.Length);
			return tree;
		}

		[Fact]
		public void TstKeysKeepTheirCase()
		{
			TstDictionary tree = Tree("Main", "main", "mai");
			// ContainsKey matches case and the whole key: not MAIN, not the prefix ma, not the
			// longer mains; adding an existing key throws.
			Assert.True(tree.ContainsKey("main"));
			Assert.False(tree.ContainsKey("MAIN"));
			Assert.False(tree.ContainsKey("ma"));
			Assert.False(tree.ContainsKey("mains"));
			Assert.Throws<ArgumentException>(() => tree.Add("main", null));
		}

		[Fact]
		public void TstPartialMatchNoCase()
		{
			TstDictionary tree = Tree("value", "Value", "VALUE", "vAlUe", "valu", "values", "xvalue");
			// Whole keys equal to the word in any case: the four spellings of value, but not valu,
			// values or xvalue; the suffix alue finds nothing, and VALUES finds values, whose
			// value 6 is its length.
			Assert.Equal("VALUE Value vAlUe value", Keys(tree.PartialMatchNoCase("vaLue")));
			Assert.Empty(tree.PartialMatchNoCase("alue"));
			DictionaryEntry entry = tree.PartialMatchNoCase("VALUES").Cast<DictionaryEntry>().Single();
			Assert.Equal(6, entry.Value);
		}

		[Fact]
		public void TstNearNeighborsNoCase()
		{
			TstDictionary tree = Tree("count", "Count", "Mount", "coUnt2", "coun", "cou", "caant", "cunt", "cnout", "count22", "xcount");
			// Exact matches are left out. At distance 1 Mount, coUnt2 and coun are near, but not
			// cou, caant, the key missing an inner o, cnout or xcount; distance 2 adds caant, cou
			// and count22, and distance 0 gives nothing.
			Assert.Equal("Mount coUnt2 coun", Keys(tree.NearNeighborsNoCase("COUNT", 1)));
			Assert.Equal("Mount caant coUnt2 cou coun count22", Keys(tree.NearNeighborsNoCase("count", 2)));
			Assert.Empty(tree.NearNeighborsNoCase("count", 0));
		}

		[Fact]
		public void TstRealPartialMatchNoCase()
		{
			TstDictionary tree = Tree("Index", "index", "IndexFile", "reindexed", "myINDEX", "inde", "ind_ex");
			// Keys holding index inside a longer key, in any case; index and Index themselves,
			// inde and ind_ex are not returned.
			Assert.Equal("IndexFile myINDEX reindexed", Keys(tree.RealPartialMatchNoCase("iNdex")));
		}
	}
}
