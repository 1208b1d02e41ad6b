using System;
using System.Windows.Forms;
using BraraVan;
using EnvDTE;

namespace Lantero.CodeSummarizer.CustomizedUI {
	/// <summary>
	/// A form that contains a CMSearchCtrl, used to search
	/// for info on the current map, the current active document
	/// or the current project.
	/// </summary>
	public class CMSearchFrm : Form{
		MainControl mainControl;
		CMSelectProjectFrm selPrjFrm=new CMSelectProjectFrm();
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		private BraraVan.CMSearchCtrl cmSearchCtrl;

		#region Constructor and Helper
		public CMSearchFrm() {
			InitializeComponent();
			SetStyle(System.Windows.Forms.ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);	
			
			// Owning the project form keeps it above this popup.
			selPrjFrm.Owner=this;

			cmSearchCtrl.selPrjFrm=selPrjFrm;
			cmSearchCtrl.parentForm=this;
		}

		public void SetMainControl(MainControl control){
			mainControl=control;
		}

		#endregion

		#region Form Event Handlers
		private void CMSearchFrm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
			Hide();
			selPrjFrm.Hide();
			// Closing is cancelled and the form only hidden, so the popup and its project form
			// stay alive and are reused on the next Show.
			e.Cancel=true;
		}

		private void CMSearchFrm_VisibleChanged(object sender, System.EventArgs e) {
			// Hides the project list together with the popup.
			if (!this.Visible)
				selPrjFrm.Hide();
		}
		
		/// <summary>
		/// Shows the search form if at least one search item
		/// type is visible.
		/// </summary>
		/// <param name="owner"></param>
		public virtual void Show(IWin32Window owner){
			// With all three groups switched off, nothing is shown rather than an empty popup.
			if (!cmSearchCtrl.MapVisible&&!cmSearchCtrl.DocVisible&&
				!cmSearchCtrl.PrjVisible)
				return;
			base.Show (owner);
		}
		#endregion

		#region Sets and Command Handers

		/// <summary>
		/// Sets project names in the underlying select project form
		/// </summary>
		/// <param name="prjs">Array of project names</param>
		/// <param name="sel">index of selected project</param>
		public void SetProjects(System.Collections.ArrayList prjs, int sel){
			// The names replace the existing list; each entry must be a string or the cast throws.
			selPrjFrm.RemoveAll();
			for (int c=0;c<prjs.Count;c++)
				selPrjFrm.AddItem((string)prjs[c]);
			// Selection is only made when at least one name was given.
			if (prjs.Count>0)
				selPrjFrm.SelectItem(sel);
		}
		/// <summary>
		/// Called by the forms control, when the project selection
		/// changed.
		/// </summary>
		/// <param name="newsel">The new selection</param>
		public void OnProjectSelChanged(string newsel){
			// An empty selection keeps the old header; the project form is hidden either way.
			if (newsel.Length>0) {
				// Keeps the " [+]" suffix used by the default header text.
				cmSearchCtrl.PrjHdrText=newsel+" [+]";
				Invalidate();
			}
			selPrjFrm.Hide();
		}

		#endregion

		public void cmSearchCtrl_ItemClicked(object sender,System.Windows.Forms.MouseEventArgs e) {
			BraraVan.CMIdxSearchItem it=(BraraVan.CMIdxSearchItem)sender;
			// SetMainControl must have been called before any click, or this throws.
			mainControl.OnIdxSearchItem_Clicked(it.ItemText);
			Focus();
		}

		/// <summary>
		/// Adds the given item to the underlying search control.
		/// </summary>
		/// <param name="item">The search item to add</param>
		/// <param name="redraw">True if the control should redraw itself</param>
		public void AddItem(BraraVan.CMIdxSearchItem item,bool redraw){
			cmSearchCtrl.AddItem(item,redraw);
		}


		/// <summary>
		/// Removes all items from the search form
		/// </summary>
		public void RemoveAll(){
			cmSearchCtrl.DeleteAllItems(true);
		}

		
		/// <summary>
		/// True if map items should be visible.
		/// </summary>
		/// <param name="visible"></param>
		public void SetMapVisible(bool visible){cmSearchCtrl.MapVisible=visible;}

		/// <summary>
		/// True if active document items should be visible.
		/// </summary>
		/// <param name="visible"></param>
		public void SetDocVisible(bool visible){cmSearchCtrl.DocVisible=visible;}
		
		/// <summary>
		/// True if project items should be visible.
		/// </summary>
		/// <param name="visible"></param>
		public void SetPrjVisible(bool visible){cmSearchCtrl.PrjVisible=visible;}



		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if( disposing ){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.cmSearchCtrl = new BraraVan.CMSearchCtrl();
			this.SuspendLayout();
			// 
			// cmSearchCtrl
			// 
			this.cmSearchCtrl.BackColor = System.Drawing.Color.WhiteSmoke;
			this.cmSearchCtrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.cmSearchCtrl.DocHdrText = "Active Document";
			this.cmSearchCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmSearchCtrl.DocVisible = true;
			this.cmSearchCtrl.Location = new System.Drawing.Point(0, 0);
			this.cmSearchCtrl.MainTextWidth = 0F;
			this.cmSearchCtrl.MapHdrText = "Current Map";
			this.cmSearchCtrl.MapVisible = true;
			this.cmSearchCtrl.Name = "cmSearchCtrl";
			this.cmSearchCtrl.PrjHdrText = "Current Project [+]";
			this.cmSearchCtrl.PrjVisible = true;
			this.cmSearchCtrl.Size = new System.Drawing.Size(464, 148);
			this.cmSearchCtrl.TabIndex = 0;
			this.cmSearchCtrl.ItemClicked += new BraraVan.SearchItemClickedHandler(this.cmSearchCtrl_ItemClicked);
			// 
			// CMSearchFrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(464, 148);
			this.ControlBox = false;
			this.Controls.Add(this.cmSearchCtrl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "CMSearchFrm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Search";
			this.VisibleChanged += new System.EventHandler(this.CMSearchFrm_VisibleChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CMSearchFrm_FormClosing);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
