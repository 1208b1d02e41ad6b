using System.Windows.Forms;

namespace BraraVan
{
    /// <summary>
    /// This delegate is for handling a label clicked function
    /// </summary>
    /// <param name="sender">The item that received the event</param>
    /// <param name="e">The mouse event</param>
    public delegate void LabelClickedHandler(object sender, MouseEventArgs e);

    /// <summary>
    /// This delegate is for handling a label mouse down function
    /// </summary>
    /// <param name="sender">The item that received the event</param>
    /// <param name="e">The mouse event</param>
    public delegate void LabelMouseDownHandler(object sender, MouseEventArgs e);
}
