using System;

namespace Lantero.CodeSummarizer.Tst
{
	/// <summary>
	/// A node of a <see cref="TstDictionary"/>: one character of the keys that pass through it.
	/// Key is set only on the node of a key's last character.
	/// </summary>
	[Serializable]
	public class TstDictionaryEntry
	{
		internal char SplitChar;
		internal TstDictionaryEntry LowChild;
		internal TstDictionaryEntry EqChild;
		internal TstDictionaryEntry HighChild;
		internal string Key;
		internal object Value;

		internal TstDictionaryEntry(char splitChar)
		{
			SplitChar = splitChar;
		}
	}
}
