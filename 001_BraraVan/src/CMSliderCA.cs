using System;
using System.Windows.Forms;
using BraraVan;

namespace BraraVan
{
    /// <summary>
    /// The valuechanged handler
    /// </summary>
    /// <param name="sender">Object that sent this message</param>
    /// <param name="value">The value of the slider</param>
    public delegate void ValueChangedHandler(object sender, decimal value);
}
