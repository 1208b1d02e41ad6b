namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// Where a compiler setting is read from.
	/// </summary>
	public enum cmPropertyLevel
	{
		cmPLVL_File,
		cmPLVL_Project,
		cmPLVL_PropertySheet
	}
}
