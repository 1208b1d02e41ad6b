using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;

namespace Lantero.CodeSummarizer.CustomizedUI
{
	/// <summary>
	/// The Find tool window: lists the lines of the indexed files that hold a clicked token.
	/// </summary>
	[Guid("b9fb234a-ff29-45a9-bedc-d61e7197786f")]
	public class CMFindToolWindow : ToolWindowPane
	{
		private CMFindControl control;

		public CMFindToolWindow()
			: base(null)
		{
			this.Caption = "Code Summarizer Find Results";
			control = new CMFindControl();
		}

		public override IWin32Window Window
		{
			get { return control; }
		}

		public override void OnToolWindowCreated()
		{
			base.OnToolWindowCreated();

			// The package fills the control through findControl once the pane exists.
			CodeSummarizer package = (CodeSummarizer)this.Package;
			package.findControl = control;
		}
	}
}
