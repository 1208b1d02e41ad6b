using System;
using System.Windows.Forms;

namespace BraraVan
{
	/// <summary>
	/// A scrollable control that scrolls vertically by pixels and horizontally by whole characters.
	/// </summary>
	public class CMScrollableControl : ScrollableControl
	{
		public int XMargin;
		public int CharWidth = 1;
		public int MaxLineLength;
		public int m_nOffsetChar;

		public int GetHScrollPos()
		{
			throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel");
		}

		public void ScrollToChar(int nNewOffset, bool bRedraw)
		{
			throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel");
		}
	}
}
