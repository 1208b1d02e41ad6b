using System;
using System.Windows.Forms;

namespace Lantero.CodeSummarizer.CustomizedUI
{
	/// <summary>
	/// The borderless project chooser that CMSearchFrm owns and shows below its project header.
	/// A click on a name hands it to the owner's OnProjectSelChanged and to ProjectClicked.
	/// </summary>
	public class CMSelectProjectFrm : Form
	{
		private ListBox listBox;

		public event Action<string> ProjectClicked;

		public CMSelectProjectFrm()
		{
			listBox = new ListBox();
			listBox.Dock = DockStyle.Fill;
			listBox.BorderStyle = BorderStyle.FixedSingle;
			listBox.IntegralHeight = false;
			listBox.MouseUp += new MouseEventHandler(OnListBox_MouseUp);
			Controls.Add(listBox);

			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			ClientSize = new System.Drawing.Size(150, 4);
		}

		public void AddItem(string name)
		{
			listBox.Items.Add(name);
			ClientSize = new System.Drawing.Size(ClientSize.Width, listBox.Items.Count * listBox.ItemHeight + 4);
		}

		public void RemoveAll()
		{
			listBox.Items.Clear();
			ClientSize = new System.Drawing.Size(ClientSize.Width, 4);
		}

		public void SelectItem(int index)
		{
			listBox.SelectedIndex = index;
		}

		private void OnListBox_MouseUp(object sender, MouseEventArgs e)
		{
			int index = listBox.IndexFromPoint(e.Location);
			if (index < 0)
				return;
			listBox.SelectedIndex = index;
			string name = (string)listBox.Items[index];
			((CMSearchFrm)Owner).OnProjectSelChanged(name);
			if (ProjectClicked != null)
				ProjectClicked(name);
		}
	}
}
