using System;
using System.Windows.Forms;


namespace BraraVan
{
    /// <summary>
    /// Checked changed handler for the CheckBox clas
    /// </summary>
    /// <param name="sender">The control sending the message</param>
    /// <param name="e">The event arguments</param>
    public delegate void CheckedChangedHandler(object sender,EventArgs e);
}
