using System;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// A marker on a span of the document; markers sort by their start line, then column.
	/// </summary>
	public class CodeMarker : IComparable
	{
		public CMMarkerType markType;
		public TextSpan textSpan;
		public int markerData;

		public int CompareTo(object obj)
		{
			CodeMarker other = obj as CodeMarker;
			if (other == null)
				return 1;
			if (textSpan.iStartLine != other.textSpan.iStartLine)
				return textSpan.iStartLine.CompareTo(other.textSpan.iStartLine);
			return textSpan.iStartIndex.CompareTo(other.textSpan.iStartIndex);
		}
	}
}
