/*
 * Plain data types for a C/C++ parser: per-conditional flags grouped into a directive record, a
 * parse-state record holding stream position, pushback and flag fields, a keyword descriptor, and
 * a parenthesis classifier. Only Directive and ParenInfo contain logic, and it just sets starting
 * values.
 */
namespace Lantero.CodeSummarizer.CodeParsers
{
    using Microsoft.VisualStudio.TextManager.Interop;

    #region CppParser Directive
    public class ConditionalInfo
    {
        public bool ignoreAllBranches;
        public bool singleBranch;
        public bool branchChosen;
        public bool ignoring;
    }

    public class Directive
    {
        public ConditionalInfo[] ifdef;
        public DirectiveState state;
        public bool accept;
        public string name;
        public int nestLevel;

       public  Directive()
       {
           // All 20 slots are filled right away, so no slot from 0 to 19 is ever null; the loop
           // bound must stay equal to the array size.
           ifdef = new ConditionalInfo[20/*MaxIfdefConds*/];
           for (int i = 0; i < 20; i++) 
           {
              ifdef[i] = new ConditionalInfo();
           }
       }
    }
    #endregion
  
    #region C++ Parsing State Machine 
    public class CppState
    {
        public int ungetch;
        public int ungetch2;

        public bool resolveRequired;
        public int  parseStart;
        public int  parseEnd;

        public int  streamPos;
        public int  lineIndex;

        public bool bEOF;
        public bool bNewLine;
        public bool bCheckingParens;
        public bool bParsingParens;

        public UnGetCharState codeUnGetCharState = new UnGetCharState();
        public UnGetCharState ungetCharState = new UnGetCharState();
        public UnGetCharState ungetCharState2 = new UnGetCharState();

        public StatementInfo  currentStatement;
        public Directive      directive = new Directive();
    }
    #endregion
  
    #region C++ Keyword Description
    public class sKeywordDesc
    {
        public string	 name;
        public eKeywordId  id;                  /* to allow id to keyword lookup */
        /// <summary>
        /// Fixed at five entries, all zero until set by a caller.
        /// </summary>
        public int [] isValid = new int [5/*KeywordParentLimit*/];
    }
    #endregion
   
    #region Parens Information
    public class ParenInfo
    {
        public bool isPointer;
        public bool isParamList;
        public bool isKnrParamList; // C only
        public bool isNameCandidate;
        public bool invalidContents;
        public bool nestedArgs;
        public int  parameterCount;
        public CMLanguageType languageType;

        public ParenInfo (CMLanguageType lang)
        {
            this.languageType = lang;
            // languageType is stored before the reset because InitParenInfo reads it to set
            // isKnrParamList.
            this.InitParenInfo ();
        }

        /// <summary>
        /// Resets every field except languageType, so one instance can be reused: isParamList and
        /// isNameCandidate start true, the other flags false and the count zero.
        /// </summary>
        public void InitParenInfo ()
        {
            this.isPointer = false;
            this.isParamList = true;
            // For example, CMLanguageTypeC gives true and any other language gives false.
            this.isKnrParamList = (this.languageType == CMLanguageType.CMLanguageTypeC);
            this.isNameCandidate = true;
            this.invalidContents = false;
            this.nestedArgs = false;
            this.parameterCount = 0;
        }
    }
    #endregion
}
