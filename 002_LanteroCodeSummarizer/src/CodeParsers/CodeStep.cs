namespace Lantero.CodeSummarizer.CodeParsers
{
	/// <summary>
	/// A place in the document as a line and a column, both 0-based; nPos is -1 when the place
	/// is not in the text.
	/// </summary>
	public class CodeStep
	{
		public int nLine;
		public int nPos;
	}
}
