namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// A favorite is a whole function or a single line.
	/// </summary>
	public enum FavoriteLineType
	{
		FLT_FUNCTION,
		FLT_SINGLELINE
	}
}
