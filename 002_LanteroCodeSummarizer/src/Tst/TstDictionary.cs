using System;
using System.Collections;

namespace Lantero.CodeSummarizer.Tst
{
	[Serializable]
	public class TstDictionary
	{
		public void Add(string key, object value) { throw new NotImplementedException("Indexed search data: TstDictionary, the project table and the indexing thread"); }
		public bool ContainsKey(string key) { throw new NotImplementedException("Indexed search data: TstDictionary, the project table and the indexing thread"); }
		public ICollection PartialMatchNoCase(string word) { throw new NotImplementedException("Indexed search data: TstDictionary, the project table and the indexing thread"); }
		public ICollection NearNeighborsNoCase(string word, int distance) { throw new NotImplementedException("Indexed search data: TstDictionary, the project table and the indexing thread"); }
		public ICollection RealPartialMatchNoCase(string word) { throw new NotImplementedException("Indexed search data: TstDictionary, the project table and the indexing thread"); }
	}
}
