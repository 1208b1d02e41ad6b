namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// A line and column in the document, both 0-based.
	/// </summary>
	public struct TextPosition
	{
		public int iLine;
		public int iIndex;
	}
}
