/*
 * Holds a LineBlockType plus start and end index fields, all public.
 */
using System;

namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// LineBlock 的摘要说明。
	/// </summary>
	public class LineBlock
	{
		public LineBlock()
		{
		}
		public LineBlockType Type;
		public int iStartIndex;
		public int iEndIndex;
	}
}
