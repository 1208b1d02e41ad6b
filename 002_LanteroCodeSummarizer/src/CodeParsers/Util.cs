/*
 * ASCII-only character tests on int codes, plus helpers that build or zero a TextSpan from
 * CodeStep line and position values.
 */
namespace Lantero.CodeSummarizer.CodeParsers
{
    using Microsoft.VisualStudio.TextManager.Interop;
    public class Util
    {
        #region Methods
        public static bool IsAlpha(int c)
        {
            bool ret = false;

            // Only ASCII letters pass; for example, 0xE9 gives false.
            if ((c >= 0x41 && c <= 0x5A) || (c >= 0x61 && c <= 0x7A) )
            {
                ret = true;
            }

            return ret;
        }

        public static bool IsNumber(int c)
        {
            bool ret = false;

            if (c >= 0x30 && c <= 0x39)
            {
                ret = true;
            }

            return ret;
        }

        public static bool IsAlNum(int c)
        {
            bool ret = false;

            if ( ((c >= 0x41) && (c <= 0x5A)) ||  // 'A' 'Z'
                 ((c >= 0x61) && (c <= 0x7A)) ||  // 'a'	'z'
                 ((c >= 0x30) && (c <= 0x39)) )	// '0'	'9'
            {
                ret = true;
            }

            return ret;
        }

        public static bool IsSpace(int c)
        {
            bool ret = false;

            // Only space, tab and newline count; '\r' gives false.
            if ((c == ' ') || (c == '\t') || (c == '\n'))
            {
                ret = true; 
            }

            return ret;
        }

        public static TextSpan FormTextSpan(CodeStep begin, CodeStep end)
        {
            // The local struct needs all four fields assigned before it is returned. Start comes
            // from begin and end from end, with nPos used as the index.
            TextSpan tsp;

            tsp.iStartIndex = begin.nPos;
            tsp.iStartLine = begin.nLine;
            tsp.iEndIndex = end.nPos;
            tsp.iEndLine = end.nLine;

            return tsp;
        }

        public static void InitTextSpan(ref TextSpan tsp)
        {
            tsp.iStartLine = 0;
            tsp.iStartIndex = 0;
            tsp.iEndLine = 0;
            tsp.iEndIndex = 0;
        }
        #endregion
    }
}
