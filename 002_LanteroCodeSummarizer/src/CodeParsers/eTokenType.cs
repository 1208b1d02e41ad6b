namespace Lantero.CodeSummarizer.CodeParsers
{
	/// <summary>
	/// The kinds of tokens a statement tells apart.
	/// </summary>
	public enum eTokenType
	{
		TOKEN_NONE,
		TOKEN_BRACE_OPEN,
		TOKEN_BRACE_CLOSE,
		TOKEN_PARENS_CLOSE,
		TOKEN_DOUBLE_COLON,
		TOKEN_NAME,
		TOKEN_KEYWORD,
		TOKEN_ARGS,
		TOKEN_SEMICOLON,
		TOKEN_COMMA,
		TOKEN_COLON
	}
}
