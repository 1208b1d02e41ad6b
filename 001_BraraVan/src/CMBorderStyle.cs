using System.Windows.Forms;

namespace BraraVan
{
    /// <summary>
    /// The BorderStyle for the editor.
    /// </summary>
    public enum CMBorderStyle
    {
        /// <summary>Specifies no border.</summary>
        None = 0,
        
        /// <summary>Specifies a dashed line.</summary>
        Dashed = 1,
        
        /// <summary>Specifies a dotted line.</summary>
        Dotted = 2,
        
        /// <summary>Specifies an inset line.</summary>
        Inset = 3,
        
        /// <summary>Specifies a three dimensional outset line.</summary>
        Outset = 4,
        
        /// <summary>Specifies a single-line border.</summary>
        Solid = 5,
        
        /// <summary>Specifies an adjusted border.</summary>
        Adjust = 6,
        
        /// <summary>The line is a large, three-dimensional bump.</summary>
        Bump = 7,
        
        /// <summary>Specifies a two-dimensional etched look.</summary>
        Etched = 8,
        
        /// <summary>Specifies a two-dimensional flat look.</summary>
        Flat = 9,
        
        /// <summary>Specifies a two-dimensional raised look.</summary>
        Raised = 10,
        
        /// <summary>Specifies a raised 3D look for the internal borders.</summary>
        RaisedInner = 11,
        
        /// <summary>Specifies a raised 3D look for the external borders.</summary>
        RaisedOuter = 12,
        
        /// <summary>Specifies a two-dimensional sunken look.</summary>
        Sunken = 13,
        
        /// <summary>Specifies a sunken 3D look for the internal borders.</summary>
        SunkenInner = 14,
        
        /// <summary>Specifies a sunken 3D look for the external borders.</summary>
        SunkenOuter = 15
    }
}
