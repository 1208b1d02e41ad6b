namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// The compiler settings a project state reads.
	/// </summary>
	public enum cmPropertyType
	{
		cmPTYPE_PreprocessorDefinitions,
		cmPTYPE_UndefinePreprocessorDefinitions,
		cmPTYPE_ForcedIncludeFiles,
		cmPTYPE_AdditionalIncludeDirectories,
		cmPTYPE_FullIncludeDirectories
	}
}
