using System;
using System.Collections;
using System.Drawing;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Lantero.CodeSummarizer
{
	public class CodeElementLabel
	{
		public string Name = "";
		public string fullName = "";
		public string description = "";
		public string Parameters = "";
		public TextSpan textSpan;
		public CMElementType elementType;
		public int lineIndex;
		public int codeModelLevel;
		public int baseLevel;
		public Point Position;
		public bool bHover;
		public bool bValid = true;
		public bool bMerged;
		public bool bMultiLine;
		public ArrayList mergedLabels = new ArrayList();

		public int Width { get { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); } }
		public int Height { get { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); } }
		public void SetControl(System.Windows.Forms.Control control) { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); }
		public void Draw(Graphics graphics) { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); }
	}
}
