namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// The kind of a LineBlock.
	/// </summary>
	public enum LineBlockType
	{
	}
}
