using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;

namespace Lantero.CodeSummarizer.CustomizedUI
{
	public class CMFindToolWindow : ToolWindowPane
	{
		public CMFindToolWindow()
			: base(null)
		{
		}
	}
}
