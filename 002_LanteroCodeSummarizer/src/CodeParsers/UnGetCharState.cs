namespace Lantero.CodeSummarizer.CodeParsers
{
	/// <summary>
	/// A snapshot of the reader's place, taken before a character is read so that it can be put
	/// back. It is a value type: the parser copies snapshots by assignment and each copy stays
	/// apart.
	/// </summary>
	public struct UnGetCharState
	{
		public int streamPos;
		public int lineIndex;
		public bool bNewLine;
		public bool bEOF;
	}
}
