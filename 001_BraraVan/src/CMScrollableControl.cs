using System;
using System.Drawing;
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

		// The horizontal bar counts characters; it sits below the control in the parent, because
		// a child would scroll away with the content.
		private HScrollBar hScrollBar = new HScrollBar();

		public CMScrollableControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
			AutoScroll = true;
			hScrollBar.Dock = DockStyle.Bottom;
			hScrollBar.ValueChanged += new EventHandler(hScrollBar_ValueChanged);
		}

		/// <summary>
		/// Only the height scrolls by pixels; the width is scrolled by the character bar.
		/// </summary>
		public new Size AutoScrollMinSize
		{
			get { return base.AutoScrollMinSize; }
			set { base.AutoScrollMinSize = new Size(0, value.Height); }
		}

		public int GetHScrollPos()
		{
			return m_nOffsetChar;
		}

		public void ScrollToChar(int nNewOffset, bool bRedraw)
		{
			if (nNewOffset < 0) nNewOffset = 0;
			m_nOffsetChar = nNewOffset;
			UpdateHScrollBar();
			if (bRedraw) Invalidate();
		}

		private void UpdateHScrollBar()
		{
			int nScreenChars = Math.Max(1, (ClientSize.Width - XMargin) / Math.Max(1, CharWidth));
			hScrollBar.LargeChange = nScreenChars;
			hScrollBar.Maximum = Math.Max(MaxLineLength, m_nOffsetChar + nScreenChars - 1);
			hScrollBar.Enabled = MaxLineLength > nScreenChars || m_nOffsetChar > 0;
			hScrollBar.Value = m_nOffsetChar;
		}

		private void hScrollBar_ValueChanged(object sender, EventArgs e)
		{
			if (hScrollBar.Value == m_nOffsetChar) return;
			m_nOffsetChar = hScrollBar.Value;
			Invalidate();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (Parent != null) Parent.Controls.Add(hScrollBar);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			UpdateHScrollBar();
			base.OnPaint(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			base.OnMouseDown(e);
		}
	}
}
