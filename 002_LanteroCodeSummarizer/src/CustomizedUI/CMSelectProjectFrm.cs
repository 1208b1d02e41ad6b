using System;
using System.Windows.Forms;

namespace Lantero.CodeSummarizer.CustomizedUI
{
	public class CMSelectProjectFrm : Form
	{
		public void AddItem(string name) { throw new NotImplementedException("Search and the Find window"); }
		public void SelectItem(int index) { throw new NotImplementedException("Search and the Find window"); }
	}
}
