using System;

namespace Lantero.CodeSummarizer.Tst
{
	/// <summary>
	/// Holds information  to be passed as event argument.
	/// </summary>
	public class TstDictionaryEntryEventArgs : System.EventArgs
	{
		private TstDictionaryEntry entry;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TstDictionaryEntryEventArgs"/> class with specified argument.
		/// </summary>
		/// <param name="entry">The <see cref="TstDictionaryEntry"/> of the term.</param>
		public TstDictionaryEntryEventArgs(TstDictionaryEntry entry)
		{
			this.entry = entry;
		}
		
		/// <summary>
		/// Gets the <see cref="TstDictionaryEntry"/> of the term.
		/// </summary>
		public TstDictionaryEntry Entry
		{
			get{return entry;}
		}
	}
}
