using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using EnvDTE;

namespace Lantero.CodeSummarizer.CustomizedUI
{
	/// <summary>
	/// Values run 0, 1, 2 in declaration order, so inserting a member shifts every later value.
	/// </summary>
	public enum CMIdxSearchItemCategory		// search result page category
	{
		ISC_CURRENTMAP = 0,		// current map pane
		ISC_CURRENTDOC,			// current source file
		ISC_CURRENTPRJ,			// current project
	}
	public enum CMIdxSearchItemGroup		// search result page stash group
	{ 
		ISG_EXACT = 0,			// exact match
		ISG_NEARMATCH,			// nearly match
		ISG_PARTMATCH,			// partly match
	}

	/// <summary>
	/// Area fields start empty at the origin and must be set by layout before drawing or hit
	/// testing.
	/// </summary>
	public class CMIdxSearchItem
	{
		public bool Selected = false;
		public Image image = null;
		public CMIdxSearchItemCategory Category;
		public CMIdxSearchItemGroup Group;
		/// <summary>
		/// Text and tip start empty rather than null.
		/// </summary>
		public string ItemText = "";
		public string ItemTip = "";
		public RectangleF Rect = new RectangleF(0, 0, 0, 0);
		public RectangleF TextRect = new RectangleF(0, 0, 0, 0);
	}
}
