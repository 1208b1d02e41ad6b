/*
 * Holds per-view display state: scroll position, zoom levels, current and highlighted line
 * indexes, current code elements and the editor selection. Copy makes a separate instance of it.
 */
namespace Lantero.CodeSummarizer
{
    public class ViewProperty
    {
        public System.Drawing.Point autoScrollPosition = new System.Drawing.Point(0, 0);
        public int zoomFontValue = 1;
        public int zoomCodeModelValue = 10;
        public int focalPosition = 169;
        public bool bShowCurSelMarkers = true;
        public bool bShowSearchMarkers = true;
        public int currentLineIndex = -1;
        public int hightLineIndex = -1;

        public CMCodeElement currentFunction = null;

        public CMCodeElement currentCodeElement = null;

        public Microsoft.VisualStudio.TextManager.Interop.TextSpan curSelection = new Microsoft.VisualStudio.TextManager.Interop.TextSpan();

        public ViewProperty()
        {
            // All four selection coordinates start at -1, which matches the -1 defaults of
            // currentLineIndex and hightLineIndex.
            curSelection.iStartLine = -1;
            curSelection.iStartIndex = -1;
            curSelection.iEndLine = -1;
            curSelection.iEndIndex = -1;
        }

        /// <summary>
        /// Point and TextSpan are value types, so the copy gets its own scroll position and
        /// selection, and changing them on one instance leaves the other unchanged.
        /// </summary>
        public ViewProperty Copy()
        {
            ViewProperty newProp = new ViewProperty();
            newProp.autoScrollPosition = autoScrollPosition;
            newProp.zoomFontValue = zoomFontValue;
            newProp.zoomCodeModelValue = zoomCodeModelValue;
            newProp.focalPosition = focalPosition;
            newProp.bShowCurSelMarkers = bShowCurSelMarkers;
            newProp.bShowSearchMarkers = bShowSearchMarkers;
            newProp.currentLineIndex = currentLineIndex;
            newProp.currentFunction = currentFunction;
            newProp.currentCodeElement = currentCodeElement;
            newProp.hightLineIndex = hightLineIndex;
            newProp.curSelection = curSelection;
            return newProp;
        }
    }
}
