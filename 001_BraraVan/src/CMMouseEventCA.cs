using System.Windows.Forms;

namespace BraraVan
{
    /// <summary>
    /// The MouseWheelHandler delegate
    /// </summary>
    /// <param name="sender">The object that sent the message</param>
    /// <param name="e">The mouse event args</param>
    public delegate void MouseWheelHandlerCA(object sender, MouseEventArgs e);
}
