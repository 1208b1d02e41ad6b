/*
 * Holds one parsed token: its kind, keyword id, text and span in the editor buffer. The
 * constructor resets these through InitToken, and CopyToken returns a new token with the same four
 * values.
 */
using Microsoft.VisualStudio.TextManager.Interop;

namespace Lantero.CodeSummarizer.CodeParsers
{
    public class TokenInfo
    {
        public eTokenType type;
        public eKeywordId keyword;
        public string name;
        public TextSpan textSpan;

        public TokenInfo()
        {
            this.InitToken();
        }

        /// <summary>
        /// Can be called again to reset a reused token; the span is reset in place through a ref
        /// call.
        /// </summary>
        public void InitToken()
        {
            this.type = eTokenType.TOKEN_NONE;
            this.keyword = eKeywordId.KEYWORD_NONE;
            Util.InitTextSpan(ref this.textSpan);
            this.name = "";
        }

        public TokenInfo CopyToken()
        {
            TokenInfo result = new TokenInfo();
            result.type = this.type;
            result.keyword = this.keyword;
            result.name = this.name;
            result.textSpan = this.textSpan;
            return result;
        }
    }
}
