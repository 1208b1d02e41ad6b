using System;
using System.Collections;
using System.Windows.Forms;

namespace Lantero.CodeSummarizer
{
	public partial class MainControl : UserControl
	{
		public Hashtable theProjectTable;

		public MainControl()
		{
			InitSearch();
		}

		// The search box and its popup (MainControl.Search.cs).
		partial void InitSearch();
		public Timer LineMarkerTimer = new Timer();

		public void SetPackage(CodeSummarizer package) { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); }
		public void MapFile(int option, string file) { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); }
		public void MapCurSelection() { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); }
		public void UpdateUI() { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); }
		public void ReFresh() { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); }
		public void SetCaretLine(int oldLine, int newLine) { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); }
		public void AdviceTextViewEvents() { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); }
		public void UnAdviceTextViewEvents() { throw new NotImplementedException("The map: MainControl, CMScrollableControl and CodeElementLabel"); }
		public void ShowOpenDocuments() { throw new NotImplementedException("Lists and collection: open documents, functions, markers, favorites, collection"); }
		public void ShowFavoriteList() { throw new NotImplementedException("Lists and collection: open documents, functions, markers, favorites, collection"); }
		public void ShowFunctionList() { throw new NotImplementedException("Lists and collection: open documents, functions, markers, favorites, collection"); }
		public void ShowCodeMarkerList() { throw new NotImplementedException("Lists and collection: open documents, functions, markers, favorites, collection"); }
		public void ShowCollection() { throw new NotImplementedException("Lists and collection: open documents, functions, markers, favorites, collection"); }
		public void UpdateMarkerList() { throw new NotImplementedException("Lists and collection: open documents, functions, markers, favorites, collection"); }
		public void UpdateLists() { throw new NotImplementedException("Lists and collection: open documents, functions, markers, favorites, collection"); }
	}
}
