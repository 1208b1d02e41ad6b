namespace BraraVan
{
    /// <summary>
    /// The CMScrollBar direction flags.  These are based off of the native
    /// Windows flags.
    /// </summary>
    public enum ScrollBarDirection
    {
        /// <summary>The horizontal scroll bar</summary>
        SB_HORZ = 0,
        
        /// <summary>The vertical scroll bar</summary>
        SB_VERT = 1,
        
        /// <summary>A scroll bar control</summary>
        SB_CTL = 2,
        
        /// <summary>Both scroll bars</summary>
        SB_BOTH = 3
    }
    
    /// <summary>
    /// The CMScrollbar information mask.  These are based off of the native
    /// Windows flags.
    /// </summary>
    public enum ScrollInfoMask
    {
        /// <summary>Retrieve/set the range min and max values</summary>
        SIF_RANGE = 0x0001,
        
        /// <summary>Retrieve/set the page size</summary>
        SIF_PAGE = 0x0002,
        
        /// <summary>Retrieve/set the scroll box position</summary>
        SIF_POS = 0x0004,
        
        /// <summary>Disable the scroll bar instead of hiding it when it is not needed</summary>
        SIF_DISABLENOSCROLL = 0x0008,
        
        /// <summary>Retrieve the tracking position only.  Read only.</summary>
        SIF_TRACKPOS = 0x0010,
        
        /// <summary>All of the above except SIF_DISABLENOSCROLL</summary>
        SIF_ALL = SIF_RANGE | SIF_PAGE | SIF_POS | SIF_TRACKPOS
    }
}
