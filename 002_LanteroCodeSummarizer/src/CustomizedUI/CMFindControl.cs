using System.Collections;
using System.IO;
using System.Windows.Forms;
using BraraVan;
using EnvDTE;
using Lantero.CodeSummarizer.FormItems;

namespace Lantero.CodeSummarizer.CustomizedUI
{
	/// <summary>
	/// Lists FindResultItems, one line each: the line text, then "file (line)". A click on a
	/// line's text opens its file in the editor at that line.
	/// </summary>
	public class CMFindControl : UserControl
	{
		private CMListCtrl listCtrl;
		private ArrayList results = new ArrayList();

		public CMFindControl()
		{
			listCtrl = new CMListCtrl();
			listCtrl.Dock = DockStyle.Fill;
			listCtrl.MouseClick += new MouseEventHandler(OnListCtrl_MouseClick);
			Controls.Add(listCtrl);
		}

		public void ShowResults(ArrayList items)
		{
			results = items;
			listCtrl.DeleteAllItems(false);
			foreach (FindResultItem result in items)
			{
				CMListItem item = new CMListItem();
				item.Type = CMListItemType.LIT_SEARCHRESULT;
				item.ItemText = result.LineText.Trim();
				item.ItemExText = Path.GetFileName(result.FilePath) + " (" + result.LineNum + ")";
				item.MainTip = result.FilePath;
				listCtrl.AddItem(item, false);
			}
			listCtrl.Invalidate();
		}

		private void OnListCtrl_MouseClick(object sender, MouseEventArgs e)
		{
			// Only a click on the text, part 3, opens the line, as only there the list shows a hand.
			int part;
			int line = listCtrl.LineHitTest(e.Location, out part);
			if (line < 0 || part != 3)
				return;

			FindResultItem result = (FindResultItem)results[line];
			DTE dte = (DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE));
			Document doc = dte.Documents.Open(result.FilePath, "auto", false);
			if (doc == null)
				return;
			((TextSelection)doc.Selection).GotoLine(result.LineNum, true);
		}
	}
}
