/*
 * Scans a CodeFile's character stream with awareness of the C preprocessor and drives statement
 * parsing that attaches code elements and tags to the file's code model. ParseTextRange resets
 * ParserState and hands a root StatementInfo to ParseStatements, which pulls tokens and recurses
 * through Nest at each opening brace. CodeGetChar reads raw characters and counts lines, and
 * FileGetChar gates it for raw-file mode. CPPGetChar skips comments and literals and feeds
 * directive text to HandleDirective, which tracks #if nesting. All readers share ParserState,
 * whose snapshot slots provide unget.
 */
namespace Lantero.CodeSummarizer.CodeParsers
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.TextManager.Interop;

    /// <summary>
    /// Base for code parsers
    /// </summary>
    public class CodeParser
    {
        // state
        public CppState         ParserState;

        // parser variables
        private bool            bBraceFormat;
        /// <summary>
        /// When true, FileGetChar returns 0 without reading and FileUnGetChar does nothing, so the
        /// stream position never moves.
        /// </summary>
        private bool            bParsingRawFile;
        private Hashtable       theCodeTags = new Hashtable();

        // other stuff
        public CodeFile         theCodeFile;
        private bool            isHeaderFile;
        private CMLanguageType  languageType;
        /// <summary>
        /// When true, InsertCodeElement and AddMacroTag return at once, so scanning adds no
        /// elements or macro tags.
        /// </summary>
        private bool            bSearching;

        /// <summary>
        /// The tag table comes from the code file and replaces the empty one from the field
        /// initializer. The keyword hash is built before any parsing, and the parser starts with
        /// brace format off.
        /// </summary>
        public CodeParser(CodeFile codeFile, CMLanguageType type, bool isHeader)
        {
            this.theCodeFile = codeFile;
            this.theCodeTags = codeFile.GetCodeTags();
            this.languageType = type;
            this.isHeaderFile = isHeader;

            //
            //  build the static CPP keyword hash table
            //
            CMLanguage.BuildKeywordHash();

            //
            //  init the parser state
            //
            this.ParserState = new CppState();
            this.bParsingRawFile = false;
            this.bSearching = false;
            this.InitParserState(false);
        }

		public bool IsEOF()
		{
			return this.ParserState.bEOF;
		}

		/// <summary>
		/// Resets every reading position, unget snapshot and directive slot to the start of the
		/// stream. stat becomes bBraceFormat, which changes how IsIgnoreBranch, ChooseBranch and
		/// PushConditional treat #if branches.
		/// </summary>
		public void InitParserState( bool stat )
        {
            this.bBraceFormat = stat;

            this.ParserState.codeUnGetCharState.streamPos = 0;
            this.ParserState.codeUnGetCharState.lineIndex = 0;
            this.ParserState.codeUnGetCharState.bEOF = false;
            this.ParserState.codeUnGetCharState.bNewLine = false;

            this.ParserState.ungetCharState.streamPos = 0;
            this.ParserState.ungetCharState.lineIndex = 0;
            this.ParserState.ungetCharState.bNewLine = false;
            this.ParserState.ungetCharState.bEOF = false;

            this.ParserState.ungetCharState2.streamPos = 0;
            this.ParserState.ungetCharState2.lineIndex = 0;
            this.ParserState.ungetCharState2.bNewLine = false;
            this.ParserState.ungetCharState2.bEOF = false;

            this.ParserState.ungetch = 0;
            this.ParserState.ungetch2 = 0;

            this.ParserState.resolveRequired = false;
            this.ParserState.directive.state = DirectiveState.DRCTV_NONE;
            this.ParserState.directive.accept = true;
            this.ParserState.directive.nestLevel = 0;

            // The 20 conditional slots match the cap in PushConditional: slot 0 is the level
            // outside any #if, and nesting stops growing at 19.
            for ( int i = 0; i < 20; i++ )
            {
                this.ParserState.directive.ifdef[i].ignoreAllBranches = false;
                this.ParserState.directive.ifdef[i].singleBranch      = false;
                this.ParserState.directive.ifdef[i].branchChosen      = false;
                this.ParserState.directive.ifdef[i].ignoring          = false;
            }
            this.ParserState.directive.name = "";

            this.ParserState.parseStart = 0;
            this.ParserState.parseEnd = 0;
            this.ParserState.streamPos = 0;
            this.ParserState.lineIndex = 0;
            this.ParserState.bEOF = false;
            this.ParserState.bNewLine = false;
            this.ParserState.bCheckingParens = false;
            this.ParserState.bParsingParens = false;
            this.ParserState.currentStatement = null;
        }

        /// <summary>
        /// Builds a fresh CppState holding the current reading position, unget snapshots and
        /// directive nesting, so that passing it to SetParserState later returns the reader to this
        /// point. The conditional slots are written field by field into the new state's ifdef
        /// entries.
        /// </summary>
        public CppState GetParserState()
        {
            CppState state = new CppState();

            state.codeUnGetCharState = this.ParserState.codeUnGetCharState;
            
            state.ungetCharState = this.ParserState.ungetCharState;

            state.ungetCharState2 = this.ParserState.ungetCharState2;
            
            state.ungetch = this.ParserState.ungetch;
            state.ungetch2 = this.ParserState.ungetch2;
            
            state.resolveRequired = this.ParserState.resolveRequired;

            state.directive.state = this.ParserState.directive.state;
            state.directive.accept = this.ParserState.directive.accept;
            state.directive.nestLevel = this.ParserState.directive.nestLevel;

            for ( int i = 0; i < 20; i++ )
            {
                state.directive.ifdef[i].ignoreAllBranches = this.ParserState.directive.ifdef[i].ignoreAllBranches;
                state.directive.ifdef[i].singleBranch      = this.ParserState.directive.ifdef[i].singleBranch;
                state.directive.ifdef[i].branchChosen      = this.ParserState.directive.ifdef[i].branchChosen;
                state.directive.ifdef[i].ignoring          = this.ParserState.directive.ifdef[i].ignoring;
            }
            state.directive.name = this.ParserState.directive.name;

            state.parseStart = this.ParserState.parseStart;
            state.parseEnd = this.ParserState.parseEnd;
            state.streamPos = this.ParserState.streamPos;
            state.lineIndex = this.ParserState.lineIndex;
            state.bEOF = this.ParserState.bEOF;
            state.bNewLine = this.ParserState.bNewLine;
            state.bCheckingParens = this.ParserState.bCheckingParens;
            state.bParsingParens = this.ParserState.bParsingParens;
            state.currentStatement = this.ParserState.currentStatement;

            return state;
        }

        /// <summary>
        /// Writes back every field that GetParserState captures, including the current statement
        /// and all 20 conditional slots.
        /// </summary>
        public void SetParserState(CppState state)
        {
            this.ParserState.codeUnGetCharState = state.codeUnGetCharState;
            
            this.ParserState.ungetCharState = state.ungetCharState;

            this.ParserState.ungetCharState2 = state.ungetCharState2;
            
            this.ParserState.ungetch  = state.ungetch;
            this.ParserState.ungetch2 = state.ungetch2;
            
            this.ParserState.resolveRequired = state.resolveRequired;

            this.ParserState.directive.state    = state.directive.state;
            this.ParserState.directive.accept   = state.directive.accept;
            this.ParserState.directive.nestLevel= state.directive.nestLevel;

            for ( int i = 0; i < 20; i++ )
            {
                this.ParserState.directive.ifdef[i].ignoreAllBranches = state.directive.ifdef[i].ignoreAllBranches;
                this.ParserState.directive.ifdef[i].singleBranch      = state.directive.ifdef[i].singleBranch;
                this.ParserState.directive.ifdef[i].branchChosen      = state.directive.ifdef[i].branchChosen;
                this.ParserState.directive.ifdef[i].ignoring          = state.directive.ifdef[i].ignoring;
            }
            this.ParserState.directive.name = state.directive.name;

            this.ParserState.parseStart = state.parseStart;
            this.ParserState.parseEnd = state.parseEnd;
            this.ParserState.streamPos = state.streamPos;
            this.ParserState.lineIndex = state.lineIndex;
            this.ParserState.bEOF = state.bEOF;
            this.ParserState.bNewLine = state.bNewLine;
            this.ParserState.bCheckingParens = state.bCheckingParens;
            this.ParserState.bParsingParens = state.bParsingParens;
            this.ParserState.currentStatement = state.currentStatement;
        }

		public void SetSearch( bool search )
		{
			this.bSearching = search;
		}

        public bool IsHeaderFile()
        {
            return this.isHeaderFile;
        }

		public void SetParseRawFile( bool rawfile )
		{
			this.bParsingRawFile = rawfile;
		}

		public bool GetBraceFormat()
		{
			return this.bBraceFormat;
		}

		public void SetBraceFormat( bool bf )
		{
			this.bBraceFormat = bf;
		}

		public int GetDirectiveNestLevel()
		{
			return this.ParserState.directive.nestLevel;
		}

        /// <summary>
        /// Makes up to three passes over the whole stream. The first runs with brace format off. An
        /// ExceptionBraceFormattingError moves to the next pass with brace format on (state &gt;
        /// 0), so with repeated failures state goes 0, 1, 2, 3 and the loop ends. Any other
        /// exception, or a pass that finishes, ends parsing without rethrowing.
        /// </summary>
        public void ParseTextRange()
        {
            int state = 0;

			while( state < 3 )
			{

				try
				{
					this.InitParserState( state > 0 );

					this.ParserState.parseStart = 0;
					// The range is inclusive, so parseEnd is the last index. For an empty stream
					// it is -1, and the first CodeGetChar reports end of file.
					this.ParserState.parseEnd = this.theCodeFile.streamCount - 1;
					this.ParserState.streamPos = 0;
					this.ParserState.lineIndex = 0;

					DoParseTextRange();
				}
				catch( ExceptionBraceFormattingError )
				{
					state++;
					continue;
				}
				catch( ExceptionFormattingError )
				{
					break;
				}
				catch( Exception )
				{
					break;
				}

				state++;
				break;
			}

        }

		public void ParseFile()
		{
			this.ParseTextRange();
		}

		/// <summary>
		/// Returns the position saved before the most recent CodeGetChar, that is, where the
		/// character just read began.
		/// </summary>
		public CodeStep CodeGetLastStep()
		{
			return this.theCodeFile.GetCodeStep( this.ParserState.codeUnGetCharState.streamPos,
								    			 this.ParserState.codeUnGetCharState.lineIndex );
		}

		public CodeStep CodeGetCurrentStep()
		{
			return this.theCodeFile.GetCodeStep( this.ParserState.streamPos,
												 this.ParserState.lineIndex );
		}

		/// <summary>
		/// Uses CPPGetChar's snapshot, which marks where the last CPPGetChar call started reading,
		/// before any comments or directive text it skipped.
		/// </summary>
		public CodeStep CPPGetLastStep()
		{
			return this.theCodeFile.GetCodeStep( this.ParserState.ungetCharState.streamPos,
								    			 this.ParserState.ungetCharState.lineIndex );
		}

		public CodeStep CPPGetCurrentStep()
		{
			return this.theCodeFile.GetCodeStep( this.ParserState.streamPos,
												 this.ParserState.lineIndex );
		}

		/// <summary>
		/// Returns to the snapshot taken by the most recent CodeGetChar, so calling it twice in a
		/// row steps back only once.
		/// </summary>
		protected void CodeUnGetChar( int c )
		{
			this.ParserState.streamPos = this.ParserState.codeUnGetCharState.streamPos;
			this.ParserState.lineIndex = this.ParserState.codeUnGetCharState.lineIndex;
			this.ParserState.bNewLine = this.ParserState.codeUnGetCharState.bNewLine;
			this.ParserState.bEOF = this.ParserState.codeUnGetCharState.bEOF;
		}

		/// <summary>
		/// Saves the current position before reading, so CodeUnGetChar can undo exactly this read.
		/// </summary>
		protected int CodeGetChar()
		{
			this.ParserState.codeUnGetCharState.streamPos = this.ParserState.streamPos;
			this.ParserState.codeUnGetCharState.lineIndex = this.ParserState.lineIndex;
			this.ParserState.codeUnGetCharState.bNewLine = this.ParserState.bNewLine;
			this.ParserState.codeUnGetCharState.bEOF = this.ParserState.bEOF;

			// reached end of chunk of text
			if( ParserState.streamPos > ParserState.parseEnd )
			{
				// Past the inclusive end of the range the position does not advance, so every
				// further call also returns -1.
				ParserState.bEOF = true;
				return -1;
			}

			// get next character
			int c = this.theCodeFile.strTextStream[ParserState.streamPos];

			// handle newlines
			if( c == '\n' )
			{
				ParserState.bNewLine = true;
			}

			// check for start of new line
			if( ParserState.bNewLine )
			{
				c = '\n';
				ParserState.lineIndex++;
				ParserState.bNewLine = false;
			}

			// get next character
			ParserState.streamPos++;

			return c;
		}

		/// <summary>
		/// In raw-file mode nothing is pushed back; otherwise the CodeGetChar snapshot is restored.
		/// </summary>
		public void FileUnGetChar( int c )
		{
			if( bParsingRawFile )
			{
				return;
			}

			CodeUnGetChar( c );
		}

		public int FileGetChar()
		{
			int c = 0;

			if( !bParsingRawFile )
			{
				c = CodeGetChar();
			}

			return c;
		}

		/// <summary>
		/// Restores the position saved at the start of the last CPPGetChar. It then moves the
		/// snapshot from the call before into its place, so a second unget goes back to where that
		/// earlier call started.
		/// </summary>
		public void CPPUnGetChar( int c )
		{
			// put everything back
			this.ParserState.streamPos = this.ParserState.ungetCharState.streamPos;
			this.ParserState.lineIndex = this.ParserState.ungetCharState.lineIndex;
			this.ParserState.bNewLine = this.ParserState.ungetCharState.bNewLine;
			this.ParserState.bEOF = this.ParserState.ungetCharState.bEOF;

			this.ParserState.ungetCharState = this.ParserState.ungetCharState2;
		}

		/// <summary>
		/// Returns the next character that matters to the tokenizer. The inner loop lets a trigraph
		/// replacement be processed again as the character it stands for. The outer loop keeps
		/// reading while a directive is being read or an #if branch is being discarded, so
		/// directive text and discarded code never reach the caller. End of file clears both flags
		/// and returns -1.
		/// </summary>
		public int CPPGetChar()
		{
			bool bLookingForDirective = false;
			bool bDiscardingDirectives = false;

			// The previous snapshot is kept in ungetCharState2 before the current one is
			// overwritten, which gives CPPUnGetChar a second step back.
			this.ParserState.ungetCharState2 = this.ParserState.ungetCharState;

			// save state
			this.ParserState.ungetCharState.streamPos = this.ParserState.streamPos;
			this.ParserState.ungetCharState.lineIndex = this.ParserState.lineIndex;
			this.ParserState.ungetCharState.bNewLine = this.ParserState.bNewLine;
			this.ParserState.ungetCharState.bEOF = this.ParserState.bEOF;

			int c;
			do
			{
				// get the next character from the input stream
				c = this.FileGetChar();

				bool bReprocess;
				do
				{
					bReprocess = false;

					///////////////////////////////////////////////////////////////
					//
					//  process the character we got
					//
					switch( c )
					{
						case -1:				// end of file
							bDiscardingDirectives = false;
							bLookingForDirective = false;
							break;

						case '\t':				// whitespace
						case ' ':
							break;

						case '\n':				// end of line
							// A newline ends a pending directive unless a branch is being
							// discarded, and it lets '#' start a directive on the next line again.
							if( bLookingForDirective && !bDiscardingDirectives )
							{
								bLookingForDirective = false;
							}
							this.ParserState.directive.accept = true;

							break;

						case '"':				// quoted string
							this.ParserState.directive.accept = false;
							// The whole literal is consumed, and SkipString's fixed return value
							// stands in its place.
							c = SkipString();
							break;

						case '#':				// directive
							// '#' counts only while accept is still true, that is, when nothing
							// but blanks or comments has come since the last newline or the start
							// of the stream. It then sets DRCTV_HASH, so the directive word is
							// read by HandleDirective.
							if( this.ParserState.directive.accept )
							{
								bLookingForDirective = true;
								this.ParserState.directive.state = DirectiveState.DRCTV_HASH;
								this.ParserState.directive.accept = false;
							}
							break;

						case '\'':				// possible character constant
						{
							this.ParserState.directive.accept = false;
							c = SkipChar();
							break;
						}

						case '/' :	          // comment?
						{
							CommentType comType = IsComment();
							if( comType == CommentType.COMMENT_C )
							{
								// A closed C comment comes back as ' ', so it acts as whitespace.
								c = SkipCComment();
							}
							else if( comType == CommentType.COMMENT_CPLUS )
							{
								c = this.SkipCPPComment();
								if( c == '\n' )
								{
									// The newline that ends a // comment is pushed back, so the
									// next call reads it through the '\n' case and resets accept
									// for the following line.
									FileUnGetChar(c);
								}
							}
							else
							{
								this.ParserState.directive.accept = false;
							}
							break;
						}

						case '\\' :	          // line continuation
						{
							// A backslash directly followed by a newline swallows that newline, so
							// the line break neither ends a directive nor lets '#' start one. Any
							// other following character is pushed back.
							int c2 = this.FileGetChar();

							if( c2 != '\n' )
							{
								// A '?' may start a trigraph; it is pushed back alone, so the next
								// CPPGetChar reads it again through the trigraph case.
								if( c2 == '?' )
								{
									this.FileUnGetChar( c2 );
								}
								else
								{
									this.FileUnGetChar( c2 );
								}
							}
							break;
						}

						case '?' :			// trigraph
						{
							// Only two question marks followed by one of ( ) < > / ! ' - = are
							// replaced. The = form becomes '#' and the / form becomes a backslash,
							// and both set bReprocess so they go through the '#' or
							// line-continuation case.
							int c2 = this.FileGetChar();

							if( c2 != '?' )
							{
								this.FileUnGetChar( c2 );
								break;
							}

							c2 = this.FileGetChar();
							switch( c2 )
							{
								case '(' :
									c = '[';
									break;

								case ')' :
									c = ']';
									break;

								case '<' :
									c = '{';
									break;

								case '>' :
									c = '}';
									break;

								case '/' :
									c = '\\';
									bReprocess = true;
									break;

								case '!' :
									c = '|';
									break;

								case '\'' :
									c = '^';
									break;

								case '-' :
									c = '~';
									break;

								case '=' :
									c = '#';
									bReprocess = true;
									break;

								// Not a trigraph: the third character is pushed back and so is the
								// second '?', which the next call reads again.
								default :
									FileUnGetChar( c2 );
									this.ParserState.streamPos--;
									break;
							}
							break;
						}


						//////////////////////////////////////////////////////
						//
						//  all other characters
						//
						default :       	// not a special directive character
						{
							// Any other character ends the chance of a directive on this line.
							// While a directive is pending, the character is handed to
							// HandleDirective, whose result decides whether reading continues in
							// discard mode.
							this.ParserState.directive.accept = false;
							if( bLookingForDirective )
							{
								bDiscardingDirectives = this.HandleDirective( c );
							}
							break;
						}
					}
				} while( bReprocess );

			} while( bLookingForDirective || bDiscardingDirectives );

			return c;
		}

		/// <summary>
		/// Called after a '/' has been read. It looks at one more character and pushes it back when
		/// that character does not start a comment.
		/// </summary>
		protected CommentType IsComment()
		{
			CommentType commentType;

			int c = this.FileGetChar();
			if( c == '*' )	// C comment
			{
				commentType = CommentType.COMMENT_C;
			}
			else if( c == '/' )	// C++ comment
			{
				commentType = CommentType.COMMENT_CPLUS;
			}
			else
			{
				this.FileUnGetChar( c );
				commentType = CommentType.COMMENT_NONE;
			}

			return commentType;
		}

        public void InsertCommentCodeElement(CMElementType type,
				 string name, string fullname, TextSpan textSpan)
        {
        }

        /// <summary>
        /// Nothing is inserted while searching or while parentheses are only being checked.
        /// Contextual statements become child elements of the parent's code element; other
        /// statements only pass their tags up to the parent, and one with no tags adds nothing.
        /// </summary>
        public void InsertCodeElement(StatementInfo st)
        {
			if( this.bSearching )
			{
				return;
			}

			if( this.ParserState.bCheckingParens )
			{
				return;
			}

            if( st.IsContextualStatement() || st.IsSpecialContextualStatement() )
            {
                st.theCodeElement.Parent = st.parent.theCodeElement;
                st.parent.theCodeElement.codeElements.Add(st.theCodeElement);
            }
            else
            {
                if(st.theCodeElement.tagList.Count == 0)
                {
                    return;
                }
                
                for (int i = 0; i < st.theCodeElement.tagList.Count; i++)
                {
                    CodeTag tag = (CodeTag)(st.theCodeElement.tagList[i]);
                    st.parent.theCodeElement.tagList.Add(tag);
                }
            }
        }

		/// <summary>
		/// Reads up to the closing star-slash and forms a span from the first character inside the
		/// comment. A '*' not followed by '/' has its next character examined in turn, so a doubled
		/// star before the slash still closes the comment. Returns ' ' when the comment is closed,
		/// or -1 at end of file.
		/// </summary>
		protected int SkipCComment()
		{
			int c = this.FileGetChar();

			CodeStep beginStep = this.CodeGetLastStep();

			while( c != -1 )
			{
				if( c == '*' )
				{
					int c1;
					if( (c1 = this.FileGetChar()) == '/' )
					{
						c = ' ';

						CodeStep endStep = this.CodeGetLastStep();
						this.InsertCommentCodeElement(CMElementType.cmCMElementCommentBlock, "", "",
									                  Util.FormTextSpan(beginStep, endStep));
						break;
					}
					else
					{
						c = c1;
					}
				}
				else
				{
					c = this.FileGetChar();
				}
			}

			return c;
		}

		/// <summary>
		/// Reads to the end of the line and returns the '\n', or -1 at end of file. A backslash
		/// skips the character after it, so a backslash before the newline carries the comment onto
		/// the next line.
		/// </summary>
		protected int SkipCPPComment()
		{
			int c;

			CodeStep beginStep = this.CodeGetCurrentStep();

			while( (c = this.FileGetChar()) != -1 )
			{
				if( c == '\\' )             // a continued comment, just skip the next char
				{
					this.FileGetChar();
				}
				else if( c == '\n' )
				{
					CodeStep endStep = this.CodeGetLastStep();
					this.InsertCommentCodeElement( CMElementType.cmCMElementCommentBlock, "", "",
								                   Util.FormTextSpan(beginStep, endStep) );
					break;
				}
			}

			return c;
		}

		/// <summary>
		/// Consumes a string literal up to its closing quote, skipping the character after each
		/// backslash so an escaped quote does not end it. The return value is a fixed number, not a
		/// character from the stream.
		/// </summary>
		protected int SkipString()
		{
			int c;

			while( (c = this.FileGetChar()) != -1 )
			{
				if( c == '\\' )             // an escape, just skip the next char
				{
					this.FileGetChar();
				}
				else if( c == '"' )
				{
					break;
				}
			}

			return 211;
		}

		/// <summary>
		/// Consumes a character constant up to its closing quote. An unterminated constant stops at
		/// the newline, which is pushed back for the caller. Like SkipString, it returns a fixed
		/// number.
		/// </summary>
		protected int SkipChar()
		{
			int c;
			int length = 0;

			while( (c = this.FileGetChar()) != -1 )
			{
				length++;
				if( c == '\\' )             // an escape, just skip the next char
				{
					this.FileGetChar();
				}
				else
				{
					if( c == '\'' )
					{
						break;
					}
					else if( c == '\n' )
					{
						this.FileUnGetChar( c );
						break;
					}
				}
			}

			return 195;
		}

		public bool IsIdent( int c )
		{
			if( (Util.IsAlNum( c )) || (c == '_') )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Characters allowed to start an identifier: letters and '_', and also '~'.
		/// </summary>
		public bool IsIdent1( int c )
		{
			if( Util.IsAlpha( c ) || c == '_' || c == '~' )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Reads the ignoring flag of the innermost open conditional, which is slot 0 outside any
		/// #if.
		/// </summary>
		protected bool IsIgnore()
		{
			return this.ParserState.directive.ifdef[this.ParserState.directive.nestLevel].ignoring;
		}

		/// <summary>
		/// Collects c and each following identifier character into name, then pushes back the first
		/// character that ends it. At end of file it returns without a push-back. The span runs
		/// between the CPPGetCurrentStep positions taken before and after the loop.
		/// </summary>
		protected TextSpan ReadIdentifier( int c, out string name )
		{
			CodeStep beginStep = this.CPPGetCurrentStep();

			name = "";
			do
			{
				name += (char)c;

				c = this.FileGetChar();
				if( c == -1 )
				{
					CodeStep endStep = this.CPPGetCurrentStep();
					return Util.FormTextSpan( beginStep, endStep );
				}

			} while( c != -1 && (this.IsIdent( c )) );

			this.FileUnGetChar( c );

			CodeStep endStep1 = this.CPPGetCurrentStep();
			return Util.FormTextSpan( beginStep, endStep1 );
		}

		/// <summary>
		/// Reads the directive word after '#'. c is its first letter and up to maxLength - 2 more
		/// letters follow, so with 10 at most 9 letters are kept; the first non-letter is pushed
		/// back. For #define X, c is 'd', the loop reads efine, stops at ' ' and returns true
		/// because the stopping character is a blank.
		/// </summary>
		protected bool ReadDirective( int c, out string name, int maxLength )
		{
			name = "";
			for( int i = 0; i < maxLength - 1; i++ )
			{
				if( 0 < i )
				{
					c = this.FileGetChar();
					if( (c == -1) || !Util.IsAlpha( c ) )
					{
						this.FileUnGetChar( c );
						break;
					}
				}
				name += (char)c;
			}

			return (c == ' ') || (c == '\t');
		}

		/// <summary>
		/// Records a macro name as a TT_DEFINE tag with a copy of its span, unless searching or
		/// checking parentheses. Only the first definition of a name is stored; later definitions
		/// of the same name are ignored.
		/// </summary>
		protected void AddMacroTag( string name, TextSpan textSpan )
		{
			if( this.bSearching )
			{
				return;
			}

			if( this.ParserState.bCheckingParens )
			{
				return;
			}

			CodeTag theCodeTag = new CodeTag();
			theCodeTag.Name = name;
			theCodeTag.Type = TagType.TT_DEFINE;

			theCodeTag.textSpan.iStartLine	= textSpan.iStartLine;
			theCodeTag.textSpan.iStartIndex	= textSpan.iStartIndex;
			theCodeTag.textSpan.iEndLine	= textSpan.iEndLine;
			theCodeTag.textSpan.iEndIndex	= textSpan.iEndIndex;

			// Multiple #defines cause problems in the next few lines...
			if (!this.theCodeTags.ContainsKey(theCodeTag.Name)) {
				this.theCodeTags.Add(theCodeTag.Name, theCodeTag);
			}
		}

		/// <summary>
		/// Called with the first significant character after define. A macro name is recorded only
		/// outside ignored branches, and a character that cannot start an identifier simply ends
		/// the directive.
		/// </summary>
		protected void DirectiveDefine( int c )
		{
			if( IsIdent1( c ) )
			{
				TextSpan span = this.ReadIdentifier( c, out this.ParserState.directive.name );
				if( !this.IsIgnore() )
				{
					this.AddMacroTag( this.ParserState.directive.name, span );
				}
			}

			this.ParserState.directive.state = DirectiveState.DRCTV_NONE;
		}

		protected void DirectiveUnDefine( int c )
		{
			if( IsIdent1( c ) )
			{
				this.ReadIdentifier( c, out this.ParserState.directive.name );
			}
			this.ParserState.directive.state = DirectiveState.DRCTV_NONE;
		}

		protected ConditionalInfo GetCurrentConditional()
		{
			return this.ParserState.directive.ifdef[this.ParserState.directive.nestLevel];
		}

		/// <summary>
		/// With resolveRequired set and brace format off, the current conditional is switched to
		/// single-branch mode. A branch is ignored when all branches are ignored, or when in
		/// single-branch mode a branch was already chosen.
		/// </summary>
		protected bool IsIgnoreBranch()
		{
			ConditionalInfo cInfo = this.GetCurrentConditional();

			if( this.ParserState.resolveRequired && !this.bBraceFormat )
			{
				cInfo.singleBranch = true;
			}

			return (cInfo.ignoreAllBranches || (cInfo.branchChosen && cInfo.singleBranch));
		}

		protected bool SetIgnore( bool ignore )
		{
			this.ParserState.directive.ifdef[this.ParserState.directive.nestLevel].ignoring = ignore;
			return ignore;
		}

		/// <summary>
		/// Sets branchChosen from single-branch mode or resolveRequired. With brace format on,
		/// nothing changes.
		/// </summary>
		protected void ChooseBranch()
		{
			if( !this.bBraceFormat )
			{
				ConditionalInfo cInfo = GetCurrentConditional();
				cInfo.branchChosen = cInfo.singleBranch || this.ParserState.resolveRequired;
			}
		}

		/// <summary>
		/// Opens a new conditional level up to 19; beyond that nothing is pushed and false is
		/// returned. The new level inherits the parent's ignoring. When single-branch mode (from
		/// resolveRequired) is on and brace format is off, an unchosen first branch is ignored too.
		/// Example: with resolveRequired false, #if 0 returns the parent's ignoring, so code inside
		/// an outer active region is still read.
		/// </summary>
		protected bool PushConditional( bool firstBranchChosen )
		{
			bool parentIgnoring = this.IsIgnore();
			bool isIgnoring = false;

			if( this.ParserState.directive.nestLevel < 19 )
			{
				this.ParserState.directive.nestLevel++;
				ConditionalInfo cInfo = this.GetCurrentConditional();
				cInfo.ignoreAllBranches = parentIgnoring;
				cInfo.singleBranch      = this.ParserState.resolveRequired;

				cInfo.branchChosen = firstBranchChosen;

				cInfo.ignoring = parentIgnoring || (!firstBranchChosen && !bBraceFormat && cInfo.singleBranch);
                isIgnoring = cInfo.ignoring;

			}

			return isIgnoring;
		}

		/// <summary>
		/// Closes the innermost conditional, never going below level 0, and reports whether the
		/// enclosing level is ignoring. That result becomes the new discard state.
		/// </summary>
		protected bool PopConditional()
		{
			if( this.ParserState.directive.nestLevel > 0 )
			{
				this.ParserState.directive.nestLevel--;
			}

			return this.IsIgnore();
		}

		/// <summary>
		/// Classifies the directive word and sets the state that decides what the next significant
		/// character means. Any name starting with if (if, ifdef, ifndef) opens a conditional only
		/// when that next character arrives. Else, elif and endif take effect at once and can
		/// switch discarding on or off.
		/// </summary>
		protected bool DirectiveHash( int c )
		{
			bool discard = false;
			string name = "";

			ReadDirective( c, out name, 10 );
			if( name == "define" )
			{
				this.ParserState.directive.state = DirectiveState.DRCTV_DEFINE;
			}
			else if( name == "undef" )
			{
				this.ParserState.directive.state = DirectiveState.DRCTV_UNDEF;
			}
				//  Switch on all "#if?..." directives:
				//     #if
				//     #ifdef
				//     #ifndef
				//     #if?
				//  We treat both plain "elif" and extended "elif?"
				//  directives equally for simplicity.
				//
	  		else if( name.StartsWith( "if" ) )
		    	{
				this.ParserState.directive.state = DirectiveState.DRCTV_IF;
	  		}
			else if( (name == "elif") || (name == "else") )
			{
				discard = this.SetIgnore( this.IsIgnoreBranch() );
				if( !discard && name == "else" )
				{
					this.ChooseBranch();
				}
				this.ParserState.directive.state = DirectiveState.DRCTV_NONE;
			}
			else if( name == "endif" )
			{
				discard = this.PopConditional();
				this.ParserState.directive.state = DirectiveState.DRCTV_NONE;
			}
			else if( name == "pragma" )
			{
				this.ParserState.directive.state = DirectiveState.DRCTV_PRAGMA;
			}
			else
			{
				this.ParserState.directive.state = DirectiveState.DRCTV_NONE;
			}

			return discard;
		}

		protected bool DirectiveIf( int c )
		{
			// The first significant character after the directive word decides the branch. Only a
			// literal '0' counts as unchosen, so #if 0 passes false and #ifdef FOO passes true.
			bool discard = this.PushConditional( c != '0' );

			this.ParserState.directive.state = DirectiveState.DRCTV_NONE;

			return discard;
		}

		protected void DirectivePragma( int c )
		{
			if( IsIdent1( c ) )
			{
				this.ReadIdentifier( c, out this.ParserState.directive.name );
			}

			this.ParserState.directive.state = DirectiveState.DRCTV_NONE;
		}

		/// <summary>
		/// Receives each significant character while a directive is pending or a branch is being
		/// discarded, and dispatches on the directive state. Its result becomes CPPGetChar's
		/// discard flag. In DRCTV_NONE it only reports whether the current level is ignoring, which
		/// keeps discarding going inside an ignored branch until a directive changes it.
		/// </summary>
		protected bool HandleDirective( int c )
		{
			bool discard = this.IsIgnore();

			switch( this.ParserState.directive.state )
			{
				case DirectiveState.DRCTV_NONE :
					discard = this.IsIgnore();
					break;
				case DirectiveState.DRCTV_DEFINE:
					this.DirectiveDefine( c );
					break;
				case DirectiveState.DRCTV_HASH :
					discard = this.DirectiveHash( c );
					break;
				case DirectiveState.DRCTV_IF :
					discard = this.DirectiveIf( c );
					break;
				case DirectiveState.DRCTV_PRAGMA:
					this.DirectivePragma( c );
					break;
				case DirectiveState.DRCTV_UNDEF:
					this.DirectiveUnDefine( c );
					break;
			}

			return discard;
		}

		protected void DoParseTextRange()
		{
			// Parsing starts from a root statement that wraps the file's code model element.
			StatementInfo st = new StatementInfo(this.languageType, null, this);
			st.theCodeElement = this.theCodeFile.GetCodeModel();

			st.declaration = eDeclaration.DECL_ROOT;

			this.ParseStatements(0, st);
		}

		/// <summary>
		/// Parses the body after an opening brace one level deeper, then advances past the end of
		/// that body and marks the current token as a brace close. Functions, properties and tasks
		/// set inFunction first; other declarations go straight to parsing.
		/// </summary>
		public void Nest(StatementInfo st, int nestLevel)
		{
			switch( st.declaration )
			{

				case eDeclaration.DECL_CLASS :
				case eDeclaration.DECL_ENUM :
				case eDeclaration.DECL_INTERFACE :
				case eDeclaration.DECL_NAMESPACE :
				case eDeclaration.DECL_NOMANGLE :
				case eDeclaration.DECL_STRUCT :
				case eDeclaration.DECL_UNION :
				case eDeclaration.DECL_BRACEBLOCK :
				case eDeclaration.DECL_IFBLOCK :
				case eDeclaration.DECL_ELSEIFBLOCK :
				case eDeclaration.DECL_ELSEBLOCK :
				case eDeclaration.DECL_WHILEBLOCK :
				case eDeclaration.DECL_DOWHILEBLOCK :
				case eDeclaration.DECL_FORBLOCK :
				case eDeclaration.DECL_FOREACHBLOCK :
				case eDeclaration.DECL_SWITCHBLOCK :
				case eDeclaration.DECL_TRYBLOCK :
				case eDeclaration.DECL_CATCHBLOCK :
				case eDeclaration.DECL_FINALLYBLOCK :
				case eDeclaration.DECL_GETBLOCK :
				case eDeclaration.DECL_SETBLOCK :
					break;

				case eDeclaration.DECL_FUNCTION:
				case eDeclaration.DECL_PROPERTY :
				case eDeclaration.DECL_TASK :
					st.inFunction = true;
					break;

				default:
					this.ParseStatements(nestLevel, st);
					st.AdvanceToken();
					st.SetToken(eTokenType.TOKEN_BRACE_CLOSE);
					return;
			}

			this.ParseStatements(nestLevel, st);
			st.AdvanceToken();
			st.SetToken(eTokenType.TOKEN_BRACE_CLOSE);
		}

		/// <summary>
		/// Each level gets its own StatementInfo, which becomes ParserState.currentStatement.
		/// Tokens are pulled until end of file, a closing brace below the top level, a closing
		/// parenthesis while parsing parentheses, or a statement-end check that returns false. A
		/// stray '}' at level 0 is skipped.
		/// </summary>
		public void ParseStatements(int nestlevel, StatementInfo parent)
		{
			bool firstToken = false;

			StatementInfo st = new StatementInfo(this.languageType, parent, this);
			this.ParserState.currentStatement = st;

			if (parent.declaration == eDeclaration.DECL_FUNCTION || parent.declaration == eDeclaration.DECL_PROPERTY)
				st.CPPEndStatement();

			while( true )
			{
				try
				{
					st.NextToken();
					firstToken = !st.firstTokenParsed;
					st.firstTokenParsed = true;
				}
				catch( ExceptionEOF )
				{
					break;
				}

				TokenInfo tokenInfo  = st.GetActiveToken();

				// The first token this statement reads sets the span of its code element.
				if( firstToken ) st.theCodeElement.textSpan = tokenInfo.textSpan;

				if( tokenInfo.type == eTokenType.TOKEN_BRACE_CLOSE )
				{
					if( nestlevel > 0 )
					{
						break;
					}
					continue;
				}

				if( this.ParserState.bParsingParens && tokenInfo.type == eTokenType.TOKEN_PARENS_CLOSE )
				{
					st.TagCheck();
					st.CheckStatementEnd();
					break;
				}

				// A '::' token adds an earlier token as context and advances, without a tag check
				// or a statement-end check.
				if( tokenInfo.type == eTokenType.TOKEN_DOUBLE_COLON )
				{
					st.AddContext( st.PrevToken(1) );
					st.AdvanceToken();
				}
				else
				{
					st.TagCheck();
					if( tokenInfo.type == eTokenType.TOKEN_BRACE_OPEN )
					{
						this.Nest(st, nestlevel + 1);
					}

					if( !st.CheckStatementEnd() )
					{
						break;
					}
				}
			}
		}


		public string GetStreamText( TextSpan textspan )
		{
			return this.theCodeFile.GetStreamText( textspan );
		}

		/// <summary>
		/// Reads through CPPGetChar, so comments, literals and discarded branches are never
		/// matched. Each identifier, or each single other character, is compared with name, and the
		/// spans of matches are collected. findfirst stops after the first match; otherwise it
		/// returns at end of file with whatever was found.
		/// </summary>
		public void FindIdentifier( string name, bool findfirst, out ArrayList retlist )
		{
			bool done = false;
			retlist = new ArrayList();

			while( !done )
			{
				int c = this.CPPGetChar();
				if( c == -1 )
				{
					return;
				}

				CodeStep beginStep = this.CPPGetLastStep();

				string s = "";
				if( IsIdent1( c ) )
				{
					do
					{
						s += (char)c;
						c = this.CPPGetChar();
					} while( IsIdent( c ) );

					this.CPPUnGetChar( c );
				}
				else
				{
					s = "" + (char)c;
				}

				if( name.CompareTo(s) == 0 )
				{
					CodeStep endStep  = this.CPPGetLastStep();
					TextSpan span = Util.FormTextSpan(beginStep,endStep);
					retlist.Add( span );

					if( findfirst == true )
					{
						break;
					}
				}
			}
		}
    }
}
