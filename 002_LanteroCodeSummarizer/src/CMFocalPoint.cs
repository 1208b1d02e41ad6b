/*
 * A small draggable round marker. The user drags it up and down within optional limits, and each
 * move raises PositionChanged with its centre coordinate. The mouse handlers are hooked in at
 * construction: a press records the grab point and each drag moves Top. Hover state only changes
 * how the marker is painted.
 */
namespace Lantero.CodeSummarizer
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	public delegate void PositionChangedHandler( object sender, decimal position );

	public class CMFocalPoint : System.Windows.Forms.Label
	{
		private int _x;
		private int _y;
		private int _left;
		private int _top;
		private bool _isMouseDown;
		private bool _isMouseHover;

		private int _max;
		private int _min;

		public event PositionChangedHandler PositionChanged;

		public CMFocalPoint()
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.Name = "MyStatic";
			this.Size = new System.Drawing.Size(10, 10);
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
							ControlStyles.OptimizedDoubleBuffer, true);

			this.MouseDown  += new MouseEventHandler(this_MouseDown);
			this.MouseMove  += new MouseEventHandler(this_MouseMove);
			this.MouseUp    += new MouseEventHandler(this_MouseUp);
			this.MouseHover += new EventHandler(this_MouseHover);
			this.MouseLeave += new EventHandler(this_MouseLeave);
		}

		public int Max
		{
			get
			{
				return _max;
			}
			set
			{
				// Position and dragging treat a limit of 0 as no limit, but this clamp applies for
				// any value, so setting Max to 0 moves a lower marker up to Top 0.
				_max = value;
				if( this.Top > _max )
				{
					this.Top = _max;
				}
			}
		}

		public int Min
		{
			get
			{
				return _min;
			}
			set
			{
				_min = value;
				if( this.Top < _min )
				{
					this.Top = _min;
				}
			}
		}

		/// <summary>
		/// The getter returns the centre of the 10-pixel control, Top + 5, but the setter applies a
		/// value to Top directly. Setting 50 gives Top 50 and raises PositionChanged with 55. With
		/// Max 100, setting 120 stops at Top 100.
		/// </summary>
		public int Position
		{
			get
			{
				return this.Top + 5;
			}
			set
			{
				int tempPos = value;

				if( tempPos > _max && _max != 0)
				{
					tempPos = _max;
				}

				if( tempPos < _min && _min != 0 )
				{
					tempPos = _min;
				}

				this.Top = tempPos;

				if( this.PositionChanged != null )
				{
					this.PositionChanged(this, (decimal)(this.Top + 5) );
				}
			}
		}

		protected override void OnPaint( PaintEventArgs pe)
		{
			System.Drawing.Graphics g = pe.Graphics;

			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			this.DrawButton(g);

			GraphicsPath myPath = new GraphicsPath();

			myPath.AddEllipse( 0, 0, this.ClientSize.Width, this.ClientSize.Height );

			// The control is clipped to an ellipse, and the previous region is disposed only after
			// the new one has been assigned.
			Region oldRegion = this.Region;
			this.Region = new Region(myPath);
			if( oldRegion != null )
				oldRegion.Dispose();
			myPath.Dispose();
		}

		#region Drawing methods

		private void DrawButton(Graphics g)
		{
			g.DrawEllipse(Pens.Blue, 1, 1, 8, 8);
			g.DrawEllipse(Pens.Blue, 3, 3, 4, 4);
			if (_isMouseHover)
			{
				g.FillEllipse(Brushes.Red, 3, 3, 4, 4);
			}
		}

		#endregion

		#region MouseEvents

		protected void this_MouseDown(object sender, MouseEventArgs e)
		{
			_x = e.X;
			_y = e.Y;
			_left = this.Left;
			_top = this.Top;
			_isMouseDown = true;
      this.Cursor = Cursors.SizeNS;
		}

		protected void this_MouseMove(object sender, MouseEventArgs e)
		{
			if (_isMouseDown)
			{
				// e.Y is relative to the control, so its offset from the grab point moves Top by
				// the drag distance: grabbed at Y 4 and moved to Y 9, Top grows by 5.
				int tempPos = this.Top + (e.Y - _y);

				if( tempPos > _max && _max != 0 )
				{
					tempPos = _max;
				}

				if( tempPos < _min && _min != 0 )
				{
					tempPos = _min;
				}

				this.Top = tempPos;

				if( this.PositionChanged != null )
				{
					this.PositionChanged(this, (decimal)(this.Top + 5) );
				}
			}
		}

		protected void this_MouseUp(object sender, MouseEventArgs e)
    {
			_isMouseDown = false;
      this.Cursor = Cursors.Default;
    }

		protected void this_MouseHover(object sender, EventArgs e)
		{
			// Hovering repaints at once with a red centre, and leaving repaints without it.
			_isMouseHover = true;
			this.Refresh ();
		}

		protected void this_MouseLeave(object sender, EventArgs e)
		{
			_isMouseHover = false;
			this.Refresh ();
		}

		#endregion

	}
}
