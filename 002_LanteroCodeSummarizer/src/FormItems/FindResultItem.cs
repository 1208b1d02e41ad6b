namespace Lantero.CodeSummarizer.FormItems
{
	/// <summary>
	/// One line of a file that holds a searched word; LineNum is 1-based.
	/// </summary>
	public class FindResultItem
	{
		public string Word = "";
		public string FilePath = "";
		public int LineNum;
		public string LineText = "";
	}
}
