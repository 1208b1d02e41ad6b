namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// The kinds of markers on a line. Marker types read from the editor buffer are cast to this
	/// type, so CMMARKER_BOOKMARK has the value of the editor's bookmark marker type.
	/// </summary>
	public enum CMMarkerType
	{
		CMMARKER_BOOKMARK = 3,
		CMMARKER_CURRENTLINE = 100,
		CMMARKER_BREAKPOINT,
		CMMARKER_CURRSELECTION,
		CMMARKER_CURRSELECTION_DEF,
		CMMARKER_SEARCHRESULT,
		CMMARKER_OPENBREACE,
		CMMARKER_CLOSEBRACE
	}
}
