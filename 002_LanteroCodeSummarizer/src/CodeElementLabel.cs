/*
 * A small boxed label that shows a code element's name at a set position on a control. Its size is
 * measured with that control's Graphics and cached until the text changes, so SetControl must be
 * called before Width, Height or Draw are used.
 */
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
		/// <summary>
		/// Only the count is read here; it is appended to the name as "(+n)".
		/// </summary>
		public ArrayList mergedLabels = new ArrayList();

		private System.Windows.Forms.Control theControl;
		private static Font labelFont = new Font("Microsoft Sans Serif", 7);
		private string sizeText;
		private Size textSize;

		public int Width { get { return MeasureText().Width; } }
		public int Height { get { return MeasureText().Height; } }

		public void SetControl(System.Windows.Forms.Control control)
		{
			theControl = control;
		}

		/// <summary>
		/// The name in a small box; a label that others were merged into tells how many it holds.
		/// </summary>
		public void Draw(Graphics graphics)
		{
			// One pixel is taken off each side so the outline, which DrawRectangle draws one pixel
			// past the given size, stays inside Width by Height.
			Rectangle rect = new Rectangle(Position, new Size(Width - 1, Height - 1));
			graphics.FillRectangle(bHover ? Brushes.Gold : Brushes.LightYellow, rect);
			graphics.DrawRectangle(bMultiLine ? Pens.DarkRed : Pens.Gray, rect);
			graphics.DrawString(LabelText(), labelFont, Brushes.Black, Position.X + 2, Position.Y + 1);
		}

		private string LabelText()
		{
			if (mergedLabels.Count > 0)
				return Name + " (+" + mergedLabels.Count + ")";
			return Name;
		}

		// The size is measured again only when the text changes.
		private Size MeasureText()
		{
			string text = LabelText();
			if (text != sizeText)
			{
				SizeF size;
				using (Graphics graphics = theControl.CreateGraphics())
					size = graphics.MeasureString(text, labelFont);
				// The size is truncated, then padded to match the 2,1 text offset in Draw; a
				// measured 30.6 by 11.2 gives 34 by 13.
				textSize = new Size((int)size.Width + 4, (int)size.Height + 2);
				sizeText = text;
			}
			return textSize;
		}
	}
}
