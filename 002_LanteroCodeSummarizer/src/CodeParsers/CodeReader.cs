namespace Lantero.CodeSummarizer.CodeParsers
{
    using System.Text .RegularExpressions;

    /// <summary>
	/// Main class to parse code information.
	/// </summary>
	public class CodeReader
	{

		/// <summary>
		/// An explicit static constructor, even empty, keeps the type from being marked
		/// beforefieldinit.
		/// </summary>
		static CodeReader()
		{
		}
	}
}
