/*
 * Plain holders for a project's name, path and table of text files, and for a file's name, path
 * and tag tree.
 */
using System.Collections;
using Lantero.CodeSummarizer.Tst;

namespace Lantero.CodeSummarizer.CommonUtils
{

	internal class ProjectEntry
	{
		public string               Name;
		public string               FilePath;
		public Hashtable            TextFiles = new Hashtable();
	}

	internal class FileEntry
	{
		public string               Name;
		public string               FilePath;
		public TstDictionary	    tagTree;
	}
}
