using System;
using System.Windows.Forms;

namespace Lantero.CodeSummarizer.CustomizedUI
{
	public class CMFindControl : UserControl
	{
	}
}
