namespace Lantero.CodeSummarizer.CodeParsers
{
	/// <summary>
	/// Which preprocessor directive is being read.
	/// </summary>
	public enum DirectiveState
	{
		DRCTV_NONE,
		DRCTV_HASH,
		DRCTV_DEFINE,
		DRCTV_UNDEF,
		DRCTV_IF,
		DRCTV_PRAGMA
	}
}
