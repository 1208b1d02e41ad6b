namespace Lantero.CodeSummarizer.CodeParsers
{
	/// <summary>
	/// The kind of comment being read.
	/// </summary>
	public enum CommentType
	{
		COMMENT_NONE,
		COMMENT_C,
		COMMENT_CPLUS
	}
}
