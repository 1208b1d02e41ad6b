/*
 * Holds one favorite entry as a line type paired with a line number.
 */
using System;

namespace Lantero.CodeSummarizer
{
    public class FavoriteItem
    {
        public FavoriteLineType Type;
        public int LineNum;

        public FavoriteItem()
        {

        }
    }
}
