using System.Collections;

namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// One line of the mapped document: its text, its markers, the innermost element around it
	/// and how the map shows it. In a collection the line also names where it came from.
	/// </summary>
	public class CodeLine
	{
		public string lineText = "";
		public int lineStatus;
		public ArrayList codeMarkers = new ArrayList();
		public CMCodeElement insideCodeElement;
		public CMCodeElement insideOfFunction;
		public CMCodeElement startLineOf;
		public int codeModelLevel;
		public int ZoneColorIndex;
		public int visLineIndex;
		public int lastVisLineIndex;
		public string origFileName = "";
		public string origFileFullName = "";
		public int origLineIndex;
	}
}
