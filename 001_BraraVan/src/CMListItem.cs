using System.Drawing;

namespace BraraVan
{
	/// <summary>
	/// One line of a CMListCtrl. The rectangles are fields because the list offsets them in place;
	/// the strings start empty because the list measures and draws them as they are.
	/// </summary>
	public class CMListItem
	{
		public CMListItemType Type = CMListItemType.LIT_SINGLELINE;
		public string ItemText = "";
		public string ItemExText = "";
		public string MainTip = "";
		public string TypeTip = "";
		public Image image;
		public bool Visited = false;
		public RectangleF Rect = new RectangleF(0, 0, 0, 0);
		public RectangleF IconRect = new RectangleF(0, 0, 0, 0);
		public RectangleF NumRect = new RectangleF(0, 0, 0, 0);
		public RectangleF TextRect = new RectangleF(0, 0, 0, 0);
		public RectangleF ExRect = new RectangleF(0, 0, 0, 0);
	}
}
