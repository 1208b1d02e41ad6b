using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BraraVan;
using EnvDTE;
using Lantero.CodeSummarizer.CodeIndexer;
using Lantero.CodeSummarizer.CommonUtils;

namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// The search part of MainControl: the search box, the indexed search popup, the project
	/// table with its index, and the Find window.
	/// </summary>
	public partial class MainControl
	{
		private TextBox searchBox;
		private CustomizedUI.CMSearchFrm searchFrm;
		private IndexingManager indexingManager;
		private string searchProject = "";

		partial void InitSearch()
		{
			searchBox = new TextBox();
			searchBox.Dock = DockStyle.Top;
			searchBox.KeyDown += new KeyEventHandler(OnSearchBox_KeyDown);
			Controls.Add(searchBox);

			searchFrm = new CustomizedUI.CMSearchFrm();
			searchFrm.SetMainControl(this);
			// Mono frames a borderless form that hides its icon; the popup, which takes its list's
			// height, would then shrink by that frame at each item added.
			searchFrm.ShowIcon = true;
			// CMSearchFrm owns its project chooser; a click there searches again in that project.
			((CustomizedUI.CMSelectProjectFrm)searchFrm.OwnedForms[0]).ProjectClicked += new Action<string>(OnProjectClicked);
		}

		/// <summary>
		/// MapFile calls it when it has mapped a file; only the first call builds the project table,
		/// lists its projects in the popup and starts indexing them.
		/// </summary>
		void StartIndexing()
		{
			if (indexingManager != null)
				return;
			theProjectTable = new ProjectsInfo().GetProjectTable();

			// The chosen project is at first the one that holds the active document.
			ArrayList names = new ArrayList(theProjectTable.Keys);
			names.Sort();
			string activeFile = GetActiveDocumentPath();
			int sel = 0;
			for (int i = 0; i < names.Count; i++)
			{
				if (((ProjectEntry)theProjectTable[names[i]]).TextFiles.ContainsKey(activeFile))
					sel = i;
			}
			if (names.Count > 0)
				searchProject = (string)names[sel];
			searchFrm.SetProjects(names, sel);

			indexingManager = new IndexingManager(this);
			indexingManager.Start();
		}

		private void OnSearchBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.SuppressKeyPress = true;
				SearchWord(searchBox.Text);
			}
			else if (e.KeyCode == Keys.Escape)
				searchFrm.Hide();
		}

		private void OnProjectClicked(string name)
		{
			searchProject = name;
			SearchWord(searchBox.Text);
		}

		/// <summary>
		/// Marks the word's hits in the map and fills the popup with the tokens of the index that
		/// match it in the mapped file, the active document and the chosen project.
		/// </summary>
		private void SearchWord(string word)
		{
			if (word.Length == 0)
				return;
			MarkSearchText(word);

			searchFrm.RemoveAll();
			if (indexingManager != null)
			{
				string mappedFile = "";
				if (theCodeFile != null && theCodeFile.fileInfo != null)
					mappedFile = theCodeFile.fileInfo.FullName;
				ArrayList exact = new ArrayList(), near = new ArrayList(), part = new ArrayList();
				indexingManager.SearchFile(mappedFile, word, exact, near, part);
				AddSearchItems(CMIdxSearchItemCategory.ISC_CURRENTMAP, exact, near, part);

				exact = new ArrayList(); near = new ArrayList(); part = new ArrayList();
				indexingManager.SearchFile(GetActiveDocumentPath(), word, exact, near, part);
				AddSearchItems(CMIdxSearchItemCategory.ISC_CURRENTDOC, exact, near, part);

				exact = new ArrayList(); near = new ArrayList(); part = new ArrayList();
				indexingManager.SearchProject(searchProject, word, exact, near, part);
				AddSearchItems(CMIdxSearchItemCategory.ISC_CURRENTPRJ, exact, near, part);
			}

			searchFrm.StartPosition = FormStartPosition.Manual;
			searchFrm.Location = searchBox.PointToScreen(new Point(0, searchBox.Height));
			searchFrm.Show(this);
		}

		private void AddSearchItems(CMIdxSearchItemCategory category, ArrayList exact, ArrayList near, ArrayList part)
		{
			AddSearchItems(category, CMIdxSearchItemGroup.ISG_EXACT, exact);
			AddSearchItems(category, CMIdxSearchItemGroup.ISG_NEARMATCH, near);
			AddSearchItems(category, CMIdxSearchItemGroup.ISG_PARTMATCH, part);
		}

		private void AddSearchItems(CMIdxSearchItemCategory category, CMIdxSearchItemGroup group, ArrayList results)
		{
			foreach (SearchResultItem result in results)
			{
				CMIdxSearchItem item = new CMIdxSearchItem();
				item.Category = category;
				item.Group = group;
				item.ItemText = result.Token;
				item.ExtText = Path.GetFileName(result.FilePath);
				item.ItemTip = result.FilePath;
				searchFrm.AddItem(item, false);
			}
		}

		/// <summary>
		/// Marks the hits of the text in the map and the marker list.
		/// </summary>
		private void MarkSearchText(string text)
		{
			if (theCodeFile == null || theCodeFile.bEmpty)
				return;
			theCodeFile.SearchText(text);
			UpdateMarkerList();
			ReFresh();
		}

		private string GetActiveDocumentPath()
		{
			DTE dte = (DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE));
			if (dte == null || dte.ActiveDocument == null)
				return "";
			return dte.ActiveDocument.FullName;
		}

		/// <summary>
		/// Called when a token of the popup is clicked: the box takes the token, its hits are marked
		/// in the map, and the lines of the indexed files that hold it fill the Find window.
		/// </summary>
		public void OnIdxSearchItem_Clicked(string token)
		{
			searchBox.Text = token;
			MarkSearchText(token);

			// Only files whose index holds the token are read, in path order.
			ArrayList files = new ArrayList();
			if (theProjectTable != null)
			{
				foreach (ProjectEntry prj in theProjectTable.Values)
				{
					foreach (FileEntry fe in prj.TextFiles.Values)
					{
						if (fe.tagTree != null && fe.tagTree.ContainsKey(token) && !files.Contains(fe.FilePath))
							files.Add(fe.FilePath);
					}
				}
			}
			files.Sort();
			ArrayList results = new ArrayList();
			Indexer indexer = new Indexer();
			foreach (string file in files)
				results.AddRange(indexer.FindInFile(file, token));

			thePackage.ShowCMFindToolWindow();
			thePackage.findControl.ShowResults(results);
		}
	}
}
