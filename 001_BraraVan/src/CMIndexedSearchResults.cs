using System.Windows.Forms;

namespace BraraVan
{
    /// <summary>
    /// The group categories for search items
    /// </summary>
    public enum CMIdxSearchItemGroup
    {
        /// <summary>
        /// This is an exact match
        /// </summary>
        ISG_EXACT,

        /// <summary>
        /// This is a near match
        /// </summary>
        ISG_NEARMATCH,

        /// <summary>
        /// A partial match
        /// </summary>
        ISG_PARTMATCH,

        /// <summary>
        /// Initial state
        /// </summary>
        ISG_UNKNOWN
    };

    /// <summary>
    /// The search item category
    /// </summary>
    public enum CMIdxSearchItemCategory
    {
        /// <summary>
        /// Item is a resource from the current map
        /// </summary>
        ISC_CURRENTMAP,

        /// <summary>
        /// Item is a resource from the current document
        /// </summary>
        ISC_CURRENTDOC,

        /// <summary>
        /// Item is a resource from the current project
        /// </summary>
        ISC_CURRENTPRJ,

        /// <summary>
        /// Initial state
        /// </summary>
        ISC_UNKNOWN
    };

    /// <summary>
    /// Categorizes the part of a search line that was clicked
    /// </summary>
    public enum CMIdxSearchLinePart
    {
        /// <summary>
        /// The object icon
        /// </summary>
        ISP_ICON,

        /// <summary>
        /// The object text
        /// </summary>
        ISP_TEXT,

        /// <summary>
        /// The map group header text
        /// </summary>
        ISP_HDRMAP,

        /// <summary>
        /// The document group header text
        /// </summary>
        ISP_HDRDOC,

        /// <summary>
        /// The project group header text
        /// </summary>
        ISP_HDRPRJ,

        /// <summary>
        /// Initial state
        /// </summary>
        ISP_UNKNOWN
    };

    /// <summary>
    /// The SearchItemClicked delegate for the indexed search results control
    /// </summary>
    /// <param name="sender">The ComboTreeItem that was clicked</param>
    /// <param name="e">The MouseEvent args</param>
    public delegate void SearchItemClickedHandler(object sender,MouseEventArgs e);
}
