namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// A UI update that the parser thread hands to the control's thread through Invoke.
	/// </summary>
	public delegate void DeThreadUIUpdate();
}
