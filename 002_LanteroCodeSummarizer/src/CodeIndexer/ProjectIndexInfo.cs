using System;
using System.Collections;
using Lantero.CodeSummarizer.Tst;

namespace Lantero.CodeSummarizer.CodeIndexer
{
	/// <summary>
	/// Summary description for ProjectIndexInfo.
	/// </summary>
	[Serializable()]
	class ProjectIndexInfo
	{
		// member variables
		public String			filePath = "";		// absolute path of whole indexed project
		/// <summary>
		/// Stays null until assigned; its keys and values must be serializable for the record to
		/// serialize.
		/// </summary>
		public Hashtable		fileList;			// files which have contributed tags to indexer
		/// <summary>
		/// Also null until assigned.
		/// </summary>
		public TstDictionary	tagTree;			// unhandled tags from files, classified by file
	}
}
