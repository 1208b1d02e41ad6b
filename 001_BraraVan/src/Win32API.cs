using System;
using System.Drawing;
using System.Windows.Forms;

namespace BraraVan
{
	/// <summary>
	/// The window calls the controls need, done through Windows Forms so that they run where there
	/// is no user32.
	/// </summary>
	public class Win32API
	{
		/// <summary>
		/// Converts a point in the client area of the window to screen coordinates.
		/// </summary>
		public static bool ClientToScreen(IntPtr hWnd, ref Point point)
		{
			Control control = Control.FromHandle(hWnd);
			if (control == null)
			{
				return false;
			}
			point = control.PointToScreen(point);
			return true;
		}
	}
}
