/*
 * A user control that shows its text through a child CMLabelEx label pinned at the top-left
 * corner, and resizes itself to match that label. The Text setter keeps the raw string and hands
 * the label a padded copy. Clicks on either the label or the control raise LabelClicked, with this
 * control as the sender. MouseDown on the control itself raises LabelMouseDown. MainTip is
 * attached as a tooltip to the child label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace BraraVan
{

	/// <summary>
	/// CMActiveLabel
	/// </summary>
	public class CMActiveLabel : System.Windows.Forms.UserControl
	{
		private string _Text;
		private Font mainFont;	// font of the label
		private string _MainTip;

		private Color _BackColor;

		private System.ComponentModel.IContainer components;
		private CMLabelEx label1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ToolTip toolTip2;

		/// <summary>
		/// trigger when label clicked
		/// </summary>
		public event LabelClickedHandler LabelClicked;

		/// <summary>
		/// trigger when label mouse down
		/// </summary>
		public event LabelMouseDownHandler LabelMouseDown;

		/// <summary>
		/// Initializes a new instance of the <see cref="CMActiveLabel"/> class.
		/// </summary>
		public CMActiveLabel()
		{
			InitializeComponent();

			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer, true);

			// The control owns this font and releases it in Dispose.
			mainFont = new Font("Microsoft Sans Serif", 8, FontStyle.Underline);

			_Text = "";

			AutoSize = true;

			_MainTip = "";

			_BackColor = this.BackColor;

			// InitializeComponent has already run, so this replaces the designer's (0, 2) position
			// with the origin.
			label1.Location = new Point(0, 0);
			label1.Text = _Text;
			label1.AutoSize = true;
		}

		/// <summary>
		/// Gets or sets the main tip.
		/// </summary>
		/// <value>The main tip.</value>
		public string MainTip
		{
			get
			{
				return _MainTip;
			}
			set
			{
				_MainTip = value;
				toolTip1.SetToolTip(label1, _MainTip);
			}
		}

		/// <summary>
		/// Gets or sets the text associated with this control.
		/// </summary>
		/// <value></value>
		/// <returns>The text associated with this control.</returns>
		new public string Text
		{
			get
			{
				return _Text;
			}
			set
			{
				_Text = value;

				string str = "";

				// A non-empty value gets a trailing space on the label only. For example, "Open"
				// displays as "Open " while Text still returns "Open".
				if (value.Length > 0)
				{
					str = " ";
				}

				label1.Text = _Text + str;
			}
		}

		private void label1_Click(object sender, System.EventArgs e)
		{
			// A click registers the same tip with the second tooltip as well.
			toolTip2.SetToolTip(label1, _MainTip);
		}

		private void CMActiveLabel_MouseEnter(object sender, System.EventArgs e)
		{
		}

		private void CMActiveLabel_MouseLeave(object sender, System.EventArgs e)
		{
		}

		private void label1_MouseEnter(object sender, System.EventArgs e)
		{
		}

		private void label1_MouseLeave(object sender, System.EventArgs e)
		{
		}

		private void label1_SizeChanged(object sender, System.EventArgs e)
		{
			// Because the label sits at (0, 0), this keeps the control exactly the label's size.
			Size = label1.Size;
		}

		private void CMActiveLabel_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Both label1.MouseClick and this control's MouseClick are wired to this handler.
			if (LabelClicked != null)
			{
				LabelClicked(this, e);
			}

		}

		private void CMActiveLabel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (LabelMouseDown != null)
			{
				LabelMouseDown(this, e);
			}

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			if (disposing)
				mainFont.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
			this.label1 = new CMLabelEx();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(0, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(39, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Label1";
			this.label1.MouseLeave += new System.EventHandler(this.label1_MouseLeave);
			this.label1.Click += new System.EventHandler(this.label1_Click);
			this.label1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.CMActiveLabel_MouseClick);
			this.label1.MouseEnter += new System.EventHandler(this.label1_MouseEnter);
			this.label1.SizeChanged += new System.EventHandler(this.label1_SizeChanged);
			// 
			// CMActiveLabel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.label1);
			this.Name = "CMActiveLabel";
			this.Size = new System.Drawing.Size(42, 16);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CMActiveLabel_MouseDown);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.CMActiveLabel_MouseClick);
			this.MouseEnter += new System.EventHandler(this.CMActiveLabel_MouseEnter);
			this.MouseLeave += new System.EventHandler(this.CMActiveLabel_MouseLeave);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
