namespace Lantero.CodeSummarizer.CodeParsers
{
	/// <summary>
	/// The source languages the parser knows.
	/// </summary>
	public enum CMLanguageType
	{
		CMLanguageTypeUnKnown,
		CMLanguageTypeC,
		CMLanguageTypeCPP,
		CMLanguageTypeCSharp,
		CMLanguageTypeJava,
		CMLanguageTypeVB
	}
}
