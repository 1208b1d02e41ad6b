namespace Lantero.CodeSummarizer.CodeParsers
{
	/// <summary>
	/// The kinds of declarations a CodeTag records.
	/// </summary>
	public enum TagType
	{
		TT_UNKOWN,
		TT_CLASS,
		TT_DEFINE,
		TT_ENUMERATION,
		TT_ENUMERATOR,
		TT_EVENT,
		TT_EXTERN_VARIABLE,
		TT_FIELD,
		TT_FUNCTION,
		TT_INTERFACE,
		TT_LOCAL,
		TT_MEMBER,
		TT_METHOD,
		TT_NAMESPACE,
		TT_PROPERTY,
		TT_PROTOTYPE,
		TT_STRUCT,
		TT_TYPEDEF,
		TT_UNION,
		TT_VARIABLE
	}
}
