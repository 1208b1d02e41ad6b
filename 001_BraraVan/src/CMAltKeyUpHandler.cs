using System.Windows.Forms;


namespace BraraVan
{
    /// <summary>
    /// The pointer to the AltKeyUp handler for the ComboTree Control
    /// </summary>
    /// <param name="sender">The object that sends this message</param>
    /// <param name="e">The key message parameters</param>
    public delegate void AltKeyUpHandler(object sender,KeyEventArgs e);
}
