using System;

namespace Lantero.CodeSummarizer.Tst
{
	[Serializable]
	public class TstDictionaryEntry
	{
	}
}
