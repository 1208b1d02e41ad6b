using System.Collections;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Lantero.CodeSummarizer.CodeParsers
{
	/// <summary>
	/// One statement as CodeParser.ParseStatements drives it. It reads tokens through the parser's
	/// CPPGetChar, decides what the statement declares when it opens a brace or ends, and turns
	/// block declarations into CMCodeElements and the other declarations into CodeTags. The same
	/// object is reused for every statement of one nesting level.
	/// </summary>
	public class StatementInfo
	{
		public StatementInfo parent;
		public CMCodeElement theCodeElement = new CMCodeElement();
		public eDeclaration declaration = eDeclaration.DECL_NONE;
		public bool inFunction;
		public bool firstTokenParsed;

		/// <summary>
		/// Shared by all statements of one parse pass: the brace depth at which each conditional
		/// directive level was entered, and closes still owed to a brace found in column 0.
		/// </summary>
		private class PassState
		{
			public int[] depthAtLevel = new int[20];
			public int lastLevel;
			public int pendingCloses;
		}

		private class TokenExtra
		{
			public string qualifier = "";
			public TextSpan qualSpan;
			public bool bQualified;
			public bool bIsQualifier;
			public ArgsInfo args;
		}

		/// <summary>
		/// What a parenthesised group holds, split at its top-level commas and semicolons:
		/// declared names ("int a", "void (*cb)(int)") and lone names (K&amp;R parameters).
		/// </summary>
		private class ArgsInfo
		{
			public ParenInfo info;
			public ArrayList names = new ArrayList();
			public ArrayList knrNames = new ArrayList();
			public TokenInfo pointerName;

			public ArrayList seg = new ArrayList();
			public TokenInfo segPointer;
			public bool bInvalid, bStop, bJoin, bStar, bAllSingle = true;
			public int angle;

			public void CloseSegment()
			{
				if (this.angle > 0)
				{
					this.bInvalid = true;
					this.angle = 0;
				}
				if (this.seg.Count > 0 || this.segPointer != null)
				{
					TokenInfo first = this.seg.Count > 0 ? (TokenInfo)this.seg[0] : null;
					TokenInfo last = this.seg.Count > 0 ? (TokenInfo)this.seg[this.seg.Count - 1] : null;
					this.info.parameterCount++;
					if (this.seg.Count != 1 || first.keyword != eKeywordId.KEYWORD_NONE || this.segPointer != null)
						this.bAllSingle = false;
					if (this.bInvalid)
						this.info.invalidContents = true;
					else if (this.segPointer != null)
						this.names.Add(this.segPointer);
					else if (this.seg.Count >= 2 && last.keyword == eKeywordId.KEYWORD_NONE)
						this.names.Add(last);
					else if (first.keyword == eKeywordId.KEYWORD_NONE)
						this.knrNames.Add(first);
					if (this.bInvalid || (this.seg.Count < 2 && this.segPointer == null && first.keyword == eKeywordId.KEYWORD_NONE))
						this.info.isParamList = false;
					if (this.info.parameterCount == 1 && this.bStar)
						this.pointerName = last;
				}
				this.seg = new ArrayList();
				this.segPointer = null;
				this.bInvalid = this.bStop = this.bJoin = false;
			}
		}

		private CMLanguageType lang;
		private CodeParser parser;
		private PassState pass;
		private int level;
		private string scope = "";
		private string sep;
		private bool bInheritedInFunction;

		private ArrayList tokens = new ArrayList();
		private int active;
		private Hashtable extras = new Hashtable();

		// What the statement has met so far.
		private bool bNoDecl, bExpr, bTypedef, bExtern, bExternC, bFriend, bEvent, bDelegate;
		private bool bKeptType, bKnr, bLambda, bLambdaArgs, bExprBodied, bPendingDot;
		private string dotText = ".";
		private string nextQualifier = "";
		private TextSpan nextQualSpan;
		private bool bNextQualified;
		private CMCodeElement lastTypeElement;

		/// <summary>
		/// A statement whose parent is the root starts a pass: the file's code model is emptied
		/// (a brace formatting retry parses again from the start) and spans the whole file, so a
		/// tag found at file level lets the whole file be searched.
		/// </summary>
		public StatementInfo(CMLanguageType lang, StatementInfo parentStatement, CodeParser parser)
		{
			this.lang = lang;
			this.parser = parser;
			this.parent = parentStatement;
			this.sep = (lang == CMLanguageType.CMLanguageTypeCSharp || lang == CMLanguageType.CMLanguageTypeJava) ? "." : "::";
			this.tokens.Add(new TokenInfo());
			if (parentStatement == null)
			{
				this.pass = new PassState();
				return;
			}
			this.pass = parentStatement.pass;
			if (parentStatement.parent == null)
			{
				this.StartPass(parentStatement.theCodeElement);
				return;
			}
			this.level = parentStatement.level + 1;
			this.inFunction = this.bInheritedInFunction = parentStatement.inFunction && !parentStatement.IsContextualStatement();
			this.scope = parentStatement.IsContextualStatement() ? parentStatement.theCodeElement.FullName : parentStatement.scope;
		}

		private void StartPass(CMCodeElement root)
		{
			CodeFile file = this.parser.theCodeFile;
			root.codeElements.Clear();
			root.tagList.Clear();
			int lastLine = file.mapLineToPos.Count - 1;
			if (lastLine >= 0)
				root.textSpan = Util.FormTextSpan(file.GetCodeStep(0, 0), file.GetCodeStep(file.streamCount - 1, lastLine));
		}

		#region Tokens as CodeParser sees them

		public TokenInfo GetActiveToken()
		{
			return (TokenInfo)this.tokens[this.active];
		}

		public TokenInfo PrevToken(int n)
		{
			int i = this.active - n;
			return i >= 0 ? (TokenInfo)this.tokens[i] : new TokenInfo();
		}

		public void AdvanceToken()
		{
			this.active++;
			if (this.active == this.tokens.Count)
				this.tokens.Add(new TokenInfo());
			else
				this.GetActiveToken().InitToken();
		}

		/// <summary>
		/// Sets the active token's type; its span is the character read last, which for the
		/// closing brace Nest sets is the '}' that ended the body.
		/// </summary>
		public void SetToken(eTokenType type)
		{
			CodeStep step = this.parser.CPPGetLastStep();
			TokenInfo token = this.GetActiveToken();
			token.type = type;
			token.textSpan = Util.FormTextSpan(step, step);
		}

		/// <summary>
		/// "A::" qualifies the next name: the name before "::" (with its own qualifier) becomes
		/// that name's context and no longer counts as a token of the declaration.
		/// </summary>
		public void AddContext(TokenInfo token)
		{
			if (token.type != eTokenType.TOKEN_NAME)
				return;
			TokenExtra x = this.Extra(token, true);
			this.nextQualifier = (x.bQualified ? x.qualifier + this.sep : "") + token.name;
			this.nextQualSpan = x.bQualified ? x.qualSpan : token.textSpan;
			this.bNextQualified = true;
			x.bIsQualifier = true;
		}

		#endregion

		#region Reading characters

		private bool IsPlainLanguage()
		{
			return this.lang != CMLanguageType.CMLanguageTypeC && this.lang != CMLanguageType.CMLanguageTypeCPP
				&& this.lang != CMLanguageType.CMLanguageTypeCSharp && this.lang != CMLanguageType.CMLanguageTypeJava;
		}

		/// <summary>
		/// Every character goes through here. Before a read that meets a conditional directive,
		/// resolveRequired tells the parser whether to follow one branch only; after it, levels
		/// just entered remember the brace depth they were entered at.
		/// </summary>
		private int ReadChar()
		{
			this.parser.ParserState.resolveRequired = this.ResolveRequired();
			int c = this.parser.CPPGetChar();
			int nest = this.parser.GetDirectiveNestLevel();
			for (int i = this.pass.lastLevel + 1; i <= nest; i++)
				this.pass.depthAtLevel[i] = this.level;
			this.pass.lastLevel = nest;
			if (c == '@' && this.lang == CMLanguageType.CMLanguageTypeCSharp)
				c = this.ReadVerbatimString();
			return c;
		}

		/// <summary>
		/// One branch is followed when a statement is unfinished at #if (or at #else/#elif), when
		/// braces opened or closed since the #if are still pending at #else/#elif, and for #if 0,
		/// whose #else branch is then taken. Otherwise every branch is parsed.
		/// </summary>
		private bool ResolveRequired()
		{
			CppState st = this.parser.ParserState;
			string text = this.parser.theCodeFile.strTextStream;
			bool bBegun = this.active > 0;
			int p = st.streamPos;
			if (!st.directive.accept || p > st.parseEnd || text[p] != '#')
				return bBegun;
			for (p++; p <= st.parseEnd && (text[p] == ' ' || text[p] == '\t'); p++) { }
			int w = p;
			while (p <= st.parseEnd && Util.IsAlpha(text[p]))
				p++;
			string word = text.Substring(w, p - w);
			if (word == "else" || word == "elif")
				return bBegun || this.pass.depthAtLevel[st.directive.nestLevel] != this.level;
			if (word != "if")
				return bBegun;
			for (; p <= st.parseEnd && (text[p] == ' ' || text[p] == '\t'); p++) { }
			return bBegun || (p <= st.parseEnd && text[p] == '0' && (p == st.parseEnd || !this.parser.IsIdent(text[p + 1])));
		}

		/// <summary>
		/// C# @"..." strings know no escapes, so they are read here raw and come back as the
		/// string marker; a lone '@' (verbatim identifier) reads as a blank.
		/// </summary>
		private int ReadVerbatimString()
		{
			int c = this.parser.FileGetChar();
			if (c == '$')
				c = this.parser.FileGetChar();
			if (c != '"')
			{
				this.parser.FileUnGetChar(c);
				return ' ';
			}
			while ((c = this.parser.FileGetChar()) != -1)
			{
				if (c == '"' && (c = this.parser.FileGetChar()) != '"')
				{
					this.parser.FileUnGetChar(c);
					break;
				}
			}
			return 211;
		}

		private int SkipWhite()
		{
			int c;
			do
			{
				c = this.ReadChar();
			} while (c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f');
			return c;
		}

		private int PeekChar()
		{
			int c = this.SkipWhite();
			this.parser.CPPUnGetChar(c);
			return c;
		}

		private TokenInfo ReadWord(int c, CodeStep begin)
		{
			CodeStep end = begin;
			string name = "" + (char)c;
			while (this.parser.IsIdent(c = this.ReadChar()))
			{
				name += (char)c;
				end = this.parser.CPPGetLastStep();
			}
			this.parser.CPPUnGetChar(c);
			TokenInfo word = new TokenInfo();
			word.type = eTokenType.TOKEN_NAME;
			word.name = name;
			word.textSpan = Util.FormTextSpan(begin, end);
			return word;
		}

		private void SkipNumber()
		{
			int c;
			while (this.parser.IsIdent(c = this.ReadChar()) || c == '.') { }
			this.parser.CPPUnGetChar(c);
		}

		private void SkipPair(int open, int close)
		{
			int depth = 1, c;
			while ((c = this.ReadChar()) != -1)
			{
				if (c == open)
					depth++;
				else if (c == close && --depth == 0)
					return;
			}
			this.parser.CPPUnGetChar(c);
		}

		/// <summary>
		/// Skips an initializer, a return value or the like up to ';' (or ',' when wanted) at
		/// depth 0, so braces inside (lists, object initializers, lambdas, anonymous classes)
		/// make no blocks. A '}' closing the enclosing block is left to be read again.
		/// </summary>
		private void SkipExpression(bool bComma)
		{
			int depth = 0, angle = 0, c;
			bool bPrevIdent = false;
			while ((c = this.ReadChar()) != -1)
			{
				bool bIdent = this.parser.IsIdent(c);
				if (c == '(' || c == '[' || c == '{')
					depth++;
				else if (c == ')' || c == ']')
				{
					if (depth > 0)
						depth--;
				}
				else if (c == '}')
				{
					if (depth == 0)
						break;
					depth--;
				}
				else if (c == '<' && bPrevIdent)
					angle++;
				else if (c == '>' && angle > 0)
					angle--;
				else if (depth == 0 && (c == ';' || (c == ',' && bComma && angle == 0)))
				{
					this.SetSimple(c == ';' ? eTokenType.TOKEN_SEMICOLON : eTokenType.TOKEN_COMMA, this.parser.CPPGetLastStep());
					return;
				}
				bPrevIdent = bIdent;
			}
			this.parser.CPPUnGetChar(c);
		}

		/// <summary>
		/// Skips a base list, constructor initializer list, where/throws clause or trailing return
		/// type up to the '{', ';' or '=' that follows it. In an initializer list a '{' right after
		/// a name is a member's brace initializer, not the body.
		/// </summary>
		private void SkipList(bool bInitList)
		{
			int c, prev = ' ';
			while ((c = this.SkipWhite()) != -1)
			{
				if (c == '(')
					this.SkipPair('(', ')');
				else if (c == '<')
					this.SkipPair('<', '>');
				else if (c == '{' && bInitList && (this.parser.IsIdent(prev) || prev == '>'))
					this.SkipPair('{', '}');
				else if (c == '{' || c == ';' || c == '=' || c == '}')
					break;
				prev = c;
			}
			this.parser.CPPUnGetChar(c);
		}

		private void SetSimple(eTokenType type, CodeStep step)
		{
			TokenInfo token = this.GetActiveToken();
			token.type = type;
			token.textSpan = Util.FormTextSpan(step, step);
		}

		#endregion

		#region NextToken

		/// <summary>
		/// Reads the next token into the active slot; characters that make no token of their own
		/// (operators, numbers, skipped brackets and initializers) only mark the statement. At the
		/// end of the text it throws ExceptionEOF, or, on the first pass with a block still open,
		/// ExceptionBraceFormattingError so the parser starts again in brace mode.
		/// </summary>
		public void NextToken()
		{
			this.GetActiveToken().InitToken();
			do
			{
				int c = this.SkipWhite();
				CodeStep begin = this.parser.CPPGetLastStep();
				if (c == -1)
				{
					if (this.level > 0 && !this.parser.GetBraceFormat())
						throw new ExceptionBraceFormattingError("A block is not closed");
					throw new ExceptionEOF("End of text");
				}
				if (this.IsPlainLanguage())
				{
					if (c == '{')
						this.SetSimple(eTokenType.TOKEN_BRACE_OPEN, begin);
					else if (c == '}')
						this.ProcessBraceClose(begin);
					continue;
				}
				switch (c)
				{
					case '(':
						this.ReadArgs(begin);
						break;
					case '[':
						this.SkipPair('[', ']');
						if (this.lang == CMLanguageType.CMLanguageTypeCPP && this.active == 0)
							this.bLambda = true;
						break;
					case '<':
						this.ProcessAngle();
						break;
					case '{':
						this.ProcessBraceOpen(begin);
						break;
					case '}':
						this.ProcessBraceClose(begin);
						break;
					case ';':
						this.SetSimple(eTokenType.TOKEN_SEMICOLON, begin);
						break;
					case ',':
						this.SetSimple(eTokenType.TOKEN_COMMA, begin);
						break;
					case ':':
						this.ProcessColon(begin);
						break;
					case '=':
						this.ProcessEquals();
						break;
					case '.':
						this.StartMemberName(".");
						break;
					case '-':
						this.ProcessMinus();
						break;
					case '?':
						this.ProcessQuestion();
						break;
					case '@':
						this.ProcessAnnotation(begin);
						break;
					case '*':
					case '&':
					case '>':
					case '#':
					case '\\':
						break;
					default:
						if (this.parser.IsIdent1(c))
							this.ReadName(c, begin);
						else if (Util.IsNumber(c))
						{
							this.SkipNumber();
							this.bExpr = true;
						}
						else
							this.bExpr = true;
						break;
				}
			} while (this.GetActiveToken().type == eTokenType.TOKEN_NONE);

			this.bPendingDot = false;
			eTokenType type = this.GetActiveToken().type;
			if (type == eTokenType.TOKEN_ARGS && this.bLambda)
				this.bLambdaArgs = true;
			else if ((type == eTokenType.TOKEN_NAME || type == eTokenType.TOKEN_KEYWORD) && !this.bLambdaArgs)
				this.bLambda = false;
		}

		private bool IsNameToken(TokenInfo t)
		{
			return t.type == eTokenType.TOKEN_NAME || t.type == eTokenType.TOKEN_KEYWORD;
		}

		/// <summary>
		/// "a.b", "this.x", "p->y" read as one name; after a call or index it is an expression.
		/// </summary>
		private void StartMemberName(string text)
		{
			if (this.active > 0 && this.IsNameToken(this.PrevToken(1)))
			{
				this.bPendingDot = true;
				this.dotText = text;
			}
			else
				this.bExpr = true;
		}

		private void ReadName(int c, CodeStep begin)
		{
			TokenInfo word = this.ReadWord(c, begin);
			if (this.bPendingDot)
			{
				TokenInfo prev = this.PrevToken(1);
				prev.type = eTokenType.TOKEN_NAME;
				prev.keyword = eKeywordId.KEYWORD_NONE;
				prev.name += this.dotText + word.name;
				prev.textSpan.iEndLine = word.textSpan.iEndLine;
				prev.textSpan.iEndIndex = word.textSpan.iEndIndex;
				this.bPendingDot = false;
				return;
			}

			TokenInfo token = this.GetActiveToken();
			token.name = word.name;
			token.textSpan = word.textSpan;
			token.keyword = CMLanguage.LookupKeyword(word.name, this.lang);
			if (token.keyword == eKeywordId.KEYWORD_ARRAY || token.keyword == eKeywordId.KEYWORD_OVERLOAD)
				token.keyword = eKeywordId.KEYWORD_NONE;
			if (this.lang == CMLanguageType.CMLanguageTypeCSharp && word.name == "record")
				token.keyword = eKeywordId.KEYWORD_CLASS;
			token.type = token.keyword == eKeywordId.KEYWORD_NONE ? eTokenType.TOKEN_NAME : eTokenType.TOKEN_KEYWORD;
			if (this.bNextQualified)
			{
				TokenExtra x = this.Extra(token, true);
				x.qualifier = this.nextQualifier;
				x.qualSpan = this.nextQualSpan;
				x.bQualified = true;
				this.bNextQualified = false;
			}
			if (token.type == eTokenType.TOKEN_KEYWORD)
				this.ProcessKeyword(token);
			else
				this.ProcessContextualName(token);
		}

		private void SkipStatement(TokenInfo token)
		{
			this.bNoDecl = true;
			token.InitToken();
			this.SkipExpression(false);
		}

		private void ProcessKeyword(TokenInfo token)
		{
			switch (token.keyword)
			{
				case eKeywordId.KEYWORD_RETURN:
				case eKeywordId.KEYWORD_GOTO:
				case eKeywordId.KEYWORD_IMPORT:
				case eKeywordId.KEYWORD_PACKAGE:
					this.SkipStatement(token);
					break;
				case eKeywordId.KEYWORD_THROW:
				case eKeywordId.KEYWORD_DELETE:
					if (this.active == 0)
						this.SkipStatement(token);
					break;
				case eKeywordId.KEYWORD_NEW:
					if (this.active == 0 && (this.inFunction || this.lang == CMLanguageType.CMLanguageTypeCPP))
						this.SkipStatement(token);
					break;
				case eKeywordId.KEYWORD_USING:
					if (this.PeekChar() == '(')
						break;
					if (this.lang == CMLanguageType.CMLanguageTypeCSharp && this.inFunction)
						token.InitToken();
					else
						this.SkipStatement(token);
					break;
				case eKeywordId.KEYWORD_CASE:
					this.bNoDecl = true;
					token.InitToken();
					this.SkipCase();
					break;
				case eKeywordId.KEYWORD_DEFAULT:
					if (this.PeekChar() == ':')
					{
						this.ReadChar();
						this.bNoDecl = true;
						this.SetSimple(eTokenType.TOKEN_COLON, this.parser.CPPGetLastStep());
					}
					break;
				case eKeywordId.KEYWORD_OPERATOR:
					this.ReadOperator(token);
					break;
				case eKeywordId.KEYWORD_EXTERN:
					if (this.PeekChar() == 211)
					{
						this.ReadChar();
						this.bExternC = true;
					}
					this.bExtern = true;
					break;
				case eKeywordId.KEYWORD_ATTRIBUTE:
					token.InitToken();
					if (this.SkipWhite() == '(')
						this.SkipPair('(', ')');
					else
						this.parser.CPPUnGetChar(' ');
					break;
				case eKeywordId.KEYWORD_EXTENDS:
				case eKeywordId.KEYWORD_IMPLEMENTS:
				case eKeywordId.KEYWORD_THROWS:
					token.InitToken();
					this.SkipList(false);
					break;
				case eKeywordId.KEYWORD_TYPEDEF:
					this.bTypedef = true;
					break;
				case eKeywordId.KEYWORD_FRIEND:
					this.bFriend = true;
					break;
				case eKeywordId.KEYWORD_EVENT:
					this.bEvent = true;
					break;
				case eKeywordId.KEYWORD_DELEGATE:
					this.bDelegate = true;
					break;
			}
		}

		private void ProcessContextualName(TokenInfo token)
		{
			string name = token.name;
			if (name == "await" && this.lang == CMLanguageType.CMLanguageTypeCSharp)
				token.InitToken();
			else if (this.active == 0 && (name == "yield" || name == "co_return" || name == "co_yield" || name == "co_await"))
				this.SkipStatement(token);
			else if (name == "where" && this.lang == CMLanguageType.CMLanguageTypeCSharp && this.active > 0)
			{
				token.InitToken();
				this.SkipList(false);
			}
		}

		/// <summary>
		/// Reads the operator's symbol into the name: "operator+=", "operator()", "operator new[]",
		/// "operator const char*".
		/// </summary>
		private void ReadOperator(TokenInfo token)
		{
			string sym = "";
			int c = this.SkipWhite();
			if (c == '(')
			{
				if ((c = this.SkipWhite()) == ')')
				{
					sym = "()";
					c = this.ReadChar();
				}
			}
			else if (this.parser.IsIdent1(c))
			{
				for (sym = " "; c != -1 && c != '(' && c != ';' && c != '{'; c = this.ReadChar())
				{
					if (!Util.IsSpace(c))
						sym += (char)c;
					else if (!sym.EndsWith(" "))
						sym += ' ';
				}
				sym = sym.TrimEnd();
			}
			else
			{
				for (; c != -1 && "+-*/%^&|~!=<>[],".IndexOf((char)c) >= 0; c = this.ReadChar())
					sym += (char)c;
			}
			this.parser.CPPUnGetChar(c);
			token.type = eTokenType.TOKEN_NAME;
			token.keyword = eKeywordId.KEYWORD_NONE;
			token.name = "operator" + sym;
		}

		private void SkipCase()
		{
			int depth = 0, c;
			while ((c = this.ReadChar()) != -1)
			{
				if (c == '(' || c == '[')
					depth++;
				else if ((c == ')' || c == ']') && depth > 0)
					depth--;
				else if (c == ';' || c == '{' || c == '}')
					break;
				else if (c == ':' && depth == 0)
				{
					int c2 = this.ReadChar();
					this.parser.CPPUnGetChar(c2);
					if (c2 == ':')
					{
						this.ReadChar();
						continue;
					}
					this.SetSimple(eTokenType.TOKEN_COLON, this.parser.CPPGetLastStep());
					return;
				}
			}
			this.parser.CPPUnGetChar(c);
		}

		/// <summary>
		/// '(' reads the whole group as one ARGS token and notes what it declares.
		/// </summary>
		private void ReadArgs(CodeStep begin)
		{
			ArgsInfo args = new ArgsInfo();
			args.info = new ParenInfo(this.lang);
			int depth = 1, brace = 0, square = 0;
			bool bPrevIdent = false, bPtr = false;
			CodeStep end = begin;
			while (true)
			{
				int c = this.ReadChar();
				if (c == -1)
				{
					this.parser.CPPUnGetChar(c);
					break;
				}
				if (Util.IsSpace(c))
				{
					bPrevIdent = false;
					continue;
				}
				end = this.parser.CPPGetLastStep();
				if (brace > 0)
				{
					if (c == '{')
						brace++;
					else if (c == '}')
						brace--;
					continue;
				}
				if (c == '}')
				{
					this.parser.CPPUnGetChar(c);
					break;
				}
				if (c == '{')
				{
					brace++;
					args.bInvalid |= !args.bStop;
					continue;
				}
				if (c == '[' || c == ']')
				{
					square += c == '[' ? 1 : (square > 0 ? -1 : 0);
					continue;
				}
				if (square > 0)
					continue;
				if (c == '(')
				{
					if (++depth == 2)
					{
						int p = this.PeekChar();
						bPtr = p == '*' || p == '^' || p == '&' || bPrevIdent;
					}
					args.info.nestedArgs = true;
					bPrevIdent = false;
					continue;
				}
				if (c == ')')
				{
					if (--depth == 0)
						break;
					bPrevIdent = false;
					continue;
				}
				if (this.parser.IsIdent1(c))
				{
					TokenInfo word = this.ReadWord(c, end);
					if (depth > 1)
					{
						if (bPtr && !args.bStop)
							args.segPointer = word;
					}
					else if (!args.bStop)
					{
						word.keyword = CMLanguage.LookupKeyword(word.name, this.lang);
						if (word.keyword == eKeywordId.KEYWORD_IN)
							args.bStop = true;
						else if (word.keyword == eKeywordId.KEYWORD_NEW || word.keyword == eKeywordId.KEYWORD_RETURN)
							args.bInvalid = true;
						else if (args.bJoin && args.seg.Count > 0)
						{
							TokenInfo last = (TokenInfo)args.seg[args.seg.Count - 1];
							last.name += "." + word.name;
							last.keyword = eKeywordId.KEYWORD_NONE;
							last.textSpan.iEndLine = word.textSpan.iEndLine;
							last.textSpan.iEndIndex = word.textSpan.iEndIndex;
						}
						else
							args.seg.Add(word);
						args.bJoin = false;
					}
					bPrevIdent = true;
					continue;
				}
				bool bWasIdent = bPrevIdent;
				bPrevIdent = false;
				if (depth > 1)
					continue;
				if (Util.IsNumber(c))
				{
					this.SkipNumber();
					args.bInvalid |= !args.bStop;
					continue;
				}
				switch (c)
				{
					case ',':
						if (args.angle == 0)
							args.CloseSegment();
						break;
					case ';':
						args.CloseSegment();
						break;
					case '=':
					case ':':
					{
						int c2 = this.ReadChar();
						if (c2 == c)
						{
							if (c == ':')
								args.bJoin = true;
							else
								args.bInvalid |= !args.bStop;
						}
						else
						{
							this.parser.CPPUnGetChar(c2);
							args.bStop = true;
						}
						break;
					}
					case '.':
					{
						int c2 = this.ReadChar();
						if (c2 == '.')
						{
							while ((c2 = this.ReadChar()) == '.') { }
							this.parser.CPPUnGetChar(c2);
						}
						else
						{
							this.parser.CPPUnGetChar(c2);
							args.bJoin = true;
						}
						break;
					}
					case '<':
						if (bWasIdent)
							args.angle++;
						else
							args.bInvalid |= !args.bStop;
						break;
					case '>':
						if (args.angle > 0)
							args.angle--;
						else
							args.bInvalid |= !args.bStop;
						break;
					case '*':
						args.bStar = true;
						break;
					case '?':
						args.bInvalid |= !args.bStop && !bWasIdent;
						break;
					case '&':
						break;
					default:
						args.bInvalid |= !args.bStop;
						break;
				}
			}
			args.CloseSegment();
			args.info.isPointer = args.pointerName != null;
			args.info.isKnrParamList = this.lang == CMLanguageType.CMLanguageTypeC && args.bAllSingle
				&& args.info.parameterCount > 0 && !args.info.invalidContents;

			TokenInfo token = this.GetActiveToken();
			token.type = eTokenType.TOKEN_ARGS;
			token.name = "()";
			token.textSpan = Util.FormTextSpan(begin, end);
			this.Extra(token, true).args = args;
		}

		/// <summary>
		/// '&lt;' starts template or generic arguments when a matching '&gt;' comes before any
		/// ';', '{' or '}'; then they are skipped. Otherwise it is an operator.
		/// </summary>
		private void ProcessAngle()
		{
			int c = this.ReadChar();
			if (c == '<' || c == '=')
			{
				this.bExpr = true;
				return;
			}
			this.parser.CPPUnGetChar(c);
			CppState saved = this.parser.GetParserState();
			int depth = 1;
			while ((c = this.ReadChar()) != -1 && c != ';' && c != '{' && c != '}')
			{
				if (c == '(')
					this.SkipPair('(', ')');
				else if (c == '<')
					depth++;
				else if (c == '>' && --depth == 0)
					return;
			}
			this.parser.SetParserState(saved);
			this.pass.lastLevel = this.parser.GetDirectiveNestLevel();
			this.bExpr = true;
		}

		private void ProcessBraceOpen(CodeStep begin)
		{
			// Brace mode: a '{' in column 0 inside a function is the other branch's copy of the
			// function's own brace.
			if (this.parser.GetBraceFormat() && this.inFunction && begin.nPos == 0)
				return;
			if (this.IsInitializerBrace())
			{
				this.SkipPair('{', '}');
				return;
			}
			this.SetSimple(eTokenType.TOKEN_BRACE_OPEN, begin);
		}

		/// <summary>
		/// C++ lambda bodies ("[&amp;](int x) { }") and brace initializers ("int x{5};",
		/// "Foo f{a, b};") open no block.
		/// </summary>
		private bool IsInitializerBrace()
		{
			if (this.lang != CMLanguageType.CMLanguageTypeCPP)
				return false;
			if (this.bLambda)
				return true;
			ArrayList eff = this.Effective();
			if (eff.Count < 2 || ((TokenInfo)eff[eff.Count - 1]).type != eTokenType.TOKEN_NAME || this.parent.declaration == eDeclaration.DECL_ENUM)
				return false;
			foreach (TokenInfo t in eff)
			{
				if (t.type == eTokenType.TOKEN_ARGS || this.BlockKeyword(t) != eDeclaration.DECL_NONE
					|| this.TypeKeyword(t) != eDeclaration.DECL_NONE || t.keyword == eKeywordId.KEYWORD_NAMESPACE)
					return false;
			}
			return !this.bExternC;
		}

		/// <summary>
		/// A '}' ends what is pending in the statement. In brace mode a '}' in column 0 inside a
		/// function closes every block up to the function's own.
		/// </summary>
		private void ProcessBraceClose(CodeStep begin)
		{
			if (this.active > 0)
			{
				this.EmitTags();
				this.EndStatement(false);
			}
			this.SetSimple(eTokenType.TOKEN_BRACE_CLOSE, begin);
			if (!this.parser.GetBraceFormat() || begin.nPos != 0)
				return;
			for (StatementInfo p = this.parent; p != null; p = p.parent)
			{
				if ((p.declaration == eDeclaration.DECL_FUNCTION || p.declaration == eDeclaration.DECL_PROPERTY) && !p.bInheritedInFunction)
				{
					this.pass.pendingCloses = this.level - p.level - 1;
					break;
				}
			}
		}

		/// <summary>
		/// A single ':' ends a label ("case 1:", "default:", "public:", "again:"), starts a base
		/// list or constructor initializer list, or starts a bit field width.
		/// </summary>
		private void ProcessColon(CodeStep begin)
		{
			int c = this.ReadChar();
			if (c == ':')
			{
				TokenInfo token = this.GetActiveToken();
				token.type = eTokenType.TOKEN_DOUBLE_COLON;
				token.textSpan = Util.FormTextSpan(begin, this.parser.CPPGetLastStep());
				return;
			}
			this.parser.CPPUnGetChar(c);
			ArrayList eff = this.Effective();
			bool bArgs = false, bType = false;
			foreach (TokenInfo t in eff)
			{
				bArgs |= t.type == eTokenType.TOKEN_ARGS;
				bType |= this.TypeKeyword(t) != eDeclaration.DECL_NONE;
			}
			if (bType && !bArgs)
				this.SkipList(false);
			else if (bArgs && !this.bExpr)
				this.SkipList(true);
			else if (this.bExpr)
				return;
			else if ((eff.Count >= 2 || this.bKeptType) && (Util.IsNumber(c = this.PeekChar()) || c == '('))
				this.SkipExpression(true);
			else
				this.SetSimple(eTokenType.TOKEN_COLON, begin);
		}

		/// <summary>
		/// '=' starts an initializer, which is skipped; C# "=&gt;" gives an expression body.
		/// </summary>
		private void ProcessEquals()
		{
			int c = this.ReadChar();
			if (c == '=')
			{
				this.bExpr = true;
				return;
			}
			if (c == '>' && this.lang == CMLanguageType.CMLanguageTypeCSharp)
			{
				this.bExprBodied = !this.bExpr;
				this.SkipExpression(false);
				return;
			}
			this.parser.CPPUnGetChar(c);
			this.SkipExpression(true);
		}

		private void ProcessMinus()
		{
			int c = this.ReadChar();
			if (c != '>')
			{
				this.parser.CPPUnGetChar(c);
				this.bExpr = true;
			}
			else if (this.active > 0 && this.PrevToken(1).type == eTokenType.TOKEN_ARGS && this.lang == CMLanguageType.CMLanguageTypeCPP)
				this.SkipList(false);
			else
				this.StartMemberName("->");
		}

		/// <summary>
		/// In C# "int? x" marks a nullable type; any other '?' is an operator.
		/// </summary>
		private void ProcessQuestion()
		{
			string text = this.parser.theCodeFile.strTextStream;
			int p = this.parser.ParserState.streamPos;
			bool bNullable = this.lang == CMLanguageType.CMLanguageTypeCSharp && p >= 2 && p < text.Length
				&& (this.parser.IsIdent(text[p - 2]) || text[p - 2] == '>' || text[p - 2] == ']') && Util.IsSpace(text[p]);
			if (!bNullable)
				this.bExpr = true;
		}

		/// <summary>
		/// Java annotations ("@Override", "@Table(name = "x")") are skipped; "@interface"
		/// declares an annotation type and reads as "interface".
		/// </summary>
		private void ProcessAnnotation(CodeStep begin)
		{
			if (this.lang != CMLanguageType.CMLanguageTypeJava)
				return;
			string name = "";
			int c;
			while (this.parser.IsIdent(c = this.ReadChar()) || c == '.')
				name += (char)c;
			this.parser.CPPUnGetChar(c);
			if (name == "interface")
			{
				TokenInfo token = this.GetActiveToken();
				token.type = eTokenType.TOKEN_KEYWORD;
				token.keyword = eKeywordId.KEYWORD_INTERFACE;
				token.name = name;
				token.textSpan = Util.FormTextSpan(begin, this.parser.CPPGetLastStep());
			}
			else if (this.PeekChar() == '(')
			{
				this.ReadChar();
				this.SkipPair('(', ')');
			}
		}

		#endregion

		#region Statement checks

		/// <summary>
		/// The completed tokens of the statement that make up its declaration: qualifiers before
		/// "::", the "::" themselves and the K&amp;R parameter declarations' separators left out.
		/// </summary>
		private ArrayList Effective()
		{
			ArrayList eff = new ArrayList();
			for (int i = 0; i < this.active; i++)
			{
				TokenInfo t = (TokenInfo)this.tokens[i];
				TokenExtra x = this.Extra(t, false);
				if (this.IsNameToken(t) || t.type == eTokenType.TOKEN_ARGS)
				{
					if (x == null || !x.bIsQualifier)
						eff.Add(t);
				}
			}
			return eff;
		}

		private TokenExtra Extra(TokenInfo token, bool bCreate)
		{
			TokenExtra x = (TokenExtra)this.extras[token];
			if (x == null && bCreate)
			{
				x = new TokenExtra();
				this.extras[token] = x;
			}
			return x;
		}

		private ArgsInfo Args(TokenInfo token)
		{
			TokenExtra x = this.Extra(token, false);
			return x == null ? null : x.args;
		}

		private eDeclaration BlockKeyword(TokenInfo t)
		{
			if (t.type != eTokenType.TOKEN_KEYWORD)
				return eDeclaration.DECL_NONE;
			switch (t.keyword)
			{
				case eKeywordId.KEYWORD_IF: return eDeclaration.DECL_IFBLOCK;
				case eKeywordId.KEYWORD_ELSE: return eDeclaration.DECL_ELSEBLOCK;
				case eKeywordId.KEYWORD_WHILE: return eDeclaration.DECL_WHILEBLOCK;
				case eKeywordId.KEYWORD_DO: return eDeclaration.DECL_DOWHILEBLOCK;
				case eKeywordId.KEYWORD_FOR: return eDeclaration.DECL_FORBLOCK;
				case eKeywordId.KEYWORD_FOREACH: return eDeclaration.DECL_FOREACHBLOCK;
				case eKeywordId.KEYWORD_SWITCH: return eDeclaration.DECL_SWITCHBLOCK;
				case eKeywordId.KEYWORD_TRY: return eDeclaration.DECL_TRYBLOCK;
				case eKeywordId.KEYWORD_CATCH: return eDeclaration.DECL_CATCHBLOCK;
				case eKeywordId.KEYWORD_FINALLY: return eDeclaration.DECL_FINALLYBLOCK;
				case eKeywordId.KEYWORD_USING: return eDeclaration.DECL_BRACEBLOCK;
			}
			return eDeclaration.DECL_NONE;
		}

		private eDeclaration TypeKeyword(TokenInfo t)
		{
			if (t.type != eTokenType.TOKEN_KEYWORD)
				return eDeclaration.DECL_NONE;
			switch (t.keyword)
			{
				case eKeywordId.KEYWORD_CLASS: return eDeclaration.DECL_CLASS;
				case eKeywordId.KEYWORD_STRUCT: return eDeclaration.DECL_STRUCT;
				case eKeywordId.KEYWORD_UNION: return eDeclaration.DECL_UNION;
				case eKeywordId.KEYWORD_ENUM: return eDeclaration.DECL_ENUM;
				case eKeywordId.KEYWORD_INTERFACE: return eDeclaration.DECL_INTERFACE;
			}
			return eDeclaration.DECL_NONE;
		}

		/// <summary>
		/// What a statement ending in '{' (or a C# "=&gt;") declares, the token that names it and
		/// where in eff the declaration starts.
		/// </summary>
		private eDeclaration DecideBlock(ArrayList eff, out TokenInfo nameToken, out TokenInfo argsToken, out int start)
		{
			nameToken = argsToken = null;
			start = 0;
			int n = eff.Count;
			if (this.IsPlainLanguage())
				return eDeclaration.DECL_BRACEBLOCK;

			// accessors of a C# property or event
			TokenInfo last = n > 0 ? (TokenInfo)eff[n - 1] : null;
			if (this.parent.declaration == eDeclaration.DECL_PROPERTY && last != null && last.type == eTokenType.TOKEN_NAME)
			{
				nameToken = last;
				if (last.name == "get")
					return eDeclaration.DECL_GETBLOCK;
				if (last.name == "set" || last.name == "init")
					return eDeclaration.DECL_SETBLOCK;
				return eDeclaration.DECL_BRACEBLOCK;
			}

			// if/else/while/do/for/foreach/switch/try/catch/finally/using, of which only the
			// parenthesised head may follow
			for (int i = n - 1; i >= 0; i--)
			{
				TokenInfo t = (TokenInfo)eff[i];
				eDeclaration d = this.BlockKeyword(t);
				if (d == eDeclaration.DECL_NONE)
					continue;
				for (int j = i + 1; j < n; j++)
				{
					TokenInfo u = (TokenInfo)eff[j];
					if (u.type != eTokenType.TOKEN_ARGS && u.name != "constexpr" && u.name != "when")
						d = eDeclaration.DECL_NONE;
				}
				if (d == eDeclaration.DECL_NONE)
					break;
				nameToken = t;
				start = i;
				argsToken = i + 1 < n ? (TokenInfo)eff[i + 1] : null;
				if (d == eDeclaration.DECL_IFBLOCK && i > 0 && ((TokenInfo)eff[i - 1]).keyword == eKeywordId.KEYWORD_ELSE)
				{
					start = i - 1;
					return eDeclaration.DECL_ELSEIFBLOCK;
				}
				return d;
			}

			if (this.bExternC && n == 1)
				return eDeclaration.DECL_NOMANGLE;

			for (int i = 0; i < n; i++)
			{
				TokenInfo t = (TokenInfo)eff[i];
				if (t.keyword == eKeywordId.KEYWORD_NAMESPACE)
				{
					nameToken = i + 1 < n ? (TokenInfo)eff[i + 1] : null;
					return eDeclaration.DECL_NAMESPACE;
				}
				eDeclaration d = this.TypeKeyword(t);
				if (d == eDeclaration.DECL_NONE)
					continue;
				for (int j = i + 1; j < n && d != eDeclaration.DECL_NONE; j++)
				{
					TokenInfo u = (TokenInfo)eff[j];
					if (u.type == eTokenType.TOKEN_ARGS)
						d = eDeclaration.DECL_NONE;
					else if (u.type == eTokenType.TOKEN_NAME && u.name != "final")
						nameToken = u;
				}
				if (d != eDeclaration.DECL_NONE)
					return d;
				nameToken = null;
				break;
			}

			// name(args) followed by qualifiers only: a function (a block if a call in a body)
			for (int i = n - 1; i >= 1; i--)
			{
				TokenInfo t = (TokenInfo)eff[i - 1];
				if (((TokenInfo)eff[i]).type != eTokenType.TOKEN_ARGS || t.type != eTokenType.TOKEN_NAME
					|| t.name == "noexcept" || t.name == "decltype" || t.name == "alignas")
					continue;
				nameToken = t;
				argsToken = (TokenInfo)eff[i];
				for (int j = 1; j < i - 1; j++)
				{
					TokenInfo macro = (TokenInfo)eff[j - 1];
					if (macro.type == eTokenType.TOKEN_ARGS && this.IsNameToken((TokenInfo)eff[j])
						&& ((TokenInfo)eff[j]).textSpan.iStartLine > macro.textSpan.iEndLine)
						start = j;
				}
				if (!this.inFunction || (this.lang == CMLanguageType.CMLanguageTypeCSharp && i - 1 > start))
					return eDeclaration.DECL_FUNCTION;
				start = i - 1;
				return eDeclaration.DECL_BRACEBLOCK;
			}

			ArgsInfo pointer = n >= 2 ? this.Args((TokenInfo)eff[n - 2]) : null;
			if (pointer != null && pointer.info.isPointer && pointer.info.nestedArgs && last.type == eTokenType.TOKEN_ARGS && !this.inFunction)
			{
				nameToken = pointer.pointerName;
				return eDeclaration.DECL_FUNCTION;
			}

			if (this.lang == CMLanguageType.CMLanguageTypeCSharp && !this.inFunction && n >= 2
				&& (last.type == eTokenType.TOKEN_NAME || last.keyword == eKeywordId.KEYWORD_THIS))
			{
				nameToken = last;
				return eDeclaration.DECL_PROPERTY;
			}

			nameToken = n > 0 && last.type != eTokenType.TOKEN_ARGS ? (TokenInfo)eff[0] : null;
			return eDeclaration.DECL_BRACEBLOCK;
		}

		private CMElementType ElementType(eDeclaration decl)
		{
			switch (decl)
			{
				case eDeclaration.DECL_NAMESPACE: return CMElementType.cmCMElementNamespace;
				case eDeclaration.DECL_CLASS: return CMElementType.cmCMElementClass;
				case eDeclaration.DECL_STRUCT: return CMElementType.cmCMElementStruct;
				case eDeclaration.DECL_UNION: return CMElementType.cmCMElementUnion;
				case eDeclaration.DECL_ENUM: return CMElementType.cmCMElementEnum;
				case eDeclaration.DECL_INTERFACE: return CMElementType.cmCMElementInterface;
				case eDeclaration.DECL_FUNCTION: return CMElementType.cmCMElementFunction;
				case eDeclaration.DECL_PROPERTY: return this.bEvent ? CMElementType.cmCMElementEvent : CMElementType.cmCMElementProperty;
				case eDeclaration.DECL_GETBLOCK: return CMElementType.cmCMElementGetBlock;
				case eDeclaration.DECL_SETBLOCK: return CMElementType.cmCMElementSetBlock;
				case eDeclaration.DECL_IFBLOCK: return CMElementType.cmCMElementIfBlock;
				case eDeclaration.DECL_ELSEIFBLOCK: return CMElementType.cmCMElementElseIfBlock;
				case eDeclaration.DECL_ELSEBLOCK: return CMElementType.cmCMElementElseBlock;
				case eDeclaration.DECL_WHILEBLOCK: return CMElementType.cmCMElementWhileBlock;
				case eDeclaration.DECL_DOWHILEBLOCK: return CMElementType.cmCMElementDoWhileBlock;
				case eDeclaration.DECL_FORBLOCK: return CMElementType.cmCMElementForBlock;
				case eDeclaration.DECL_FOREACHBLOCK: return CMElementType.cmCMElementForEachBlock;
				case eDeclaration.DECL_SWITCHBLOCK: return CMElementType.cmCMElementSwitchBlock;
				case eDeclaration.DECL_TRYBLOCK: return CMElementType.cmCMElementTryBlock;
				case eDeclaration.DECL_CATCHBLOCK: return CMElementType.cmCMElementCatchBlock;
				case eDeclaration.DECL_FINALLYBLOCK: return CMElementType.cmCMElementFinallyBlock;
			}
			return CMElementType.cmCMElementBraceBlock;
		}

		private string Join(string a, string b, string c)
		{
			string s = a;
			foreach (string part in new string[] { b, c })
			{
				if (part.Length > 0)
					s = s.Length > 0 ? s + this.sep + part : part;
			}
			return s;
		}

		/// <summary>
		/// Fills the statement's element: type, name, full name with its context, span from the
		/// first token of the declaration, and the tags of what its head declares (parameters, the
		/// variable of for/foreach/catch/using).
		/// </summary>
		private void SetupElement(eDeclaration decl, ArrayList eff, TokenInfo nameToken, TokenInfo argsToken, int start, CodeStep endStep)
		{
			this.declaration = decl;
			CMCodeElement el = this.theCodeElement;
			el.Type = this.ElementType(decl);
			string name = nameToken == null ? "" : nameToken.name;
			if (decl == eDeclaration.DECL_ELSEIFBLOCK)
				name = "else if";
			if (this.IsContextualStatement() || decl == eDeclaration.DECL_FUNCTION || decl == eDeclaration.DECL_PROPERTY)
			{
				TokenExtra x = nameToken == null ? null : this.Extra(nameToken, false);
				string qual = x != null && x.bQualified ? x.qualifier : "";
				int dot = name.LastIndexOf('.');
				if (decl == eDeclaration.DECL_NAMESPACE)
				{
					name = this.Join(qual, name, "");
					qual = "";
				}
				else if (dot > 0)
				{
					qual = this.Join(qual, name.Substring(0, dot), "");
					name = name.Substring(dot + 1);
				}
				el.FullName = this.Join(this.scope, qual, name);
			}
			else
				el.FullName = name;
			el.Name = name;

			TextSpan begin = Util.FormTextSpan(endStep, endStep);
			if (start < eff.Count)
			{
				TokenInfo first = (TokenInfo)eff[start];
				TokenExtra x = this.Extra(first, false);
				begin = x != null && x.bQualified ? x.qualSpan : first.textSpan;
			}
			el.textSpan.iStartLine = begin.iStartLine;
			el.textSpan.iStartIndex = begin.iStartIndex;
			el.textSpan.iEndLine = endStep.nLine;
			el.textSpan.iEndIndex = endStep.nPos;

			ArgsInfo args = argsToken == null ? null : this.Args(argsToken);
			if (args == null || (decl != eDeclaration.DECL_FUNCTION && decl != eDeclaration.DECL_FORBLOCK
				&& decl != eDeclaration.DECL_FOREACHBLOCK && decl != eDeclaration.DECL_CATCHBLOCK && name != "using"))
				return;
			foreach (TokenInfo p in args.names)
				this.AddTag(el.tagList, p, TagType.TT_LOCAL);
			if (args.info.isKnrParamList)
			{
				foreach (TokenInfo p in args.knrNames)
					this.AddTag(el.tagList, p, TagType.TT_LOCAL);
			}
		}

		private void AddTag(ArrayList list, TokenInfo token, TagType type)
		{
			CodeTag tag = new CodeTag();
			tag.Name = token.name;
			tag.Type = type;
			tag.textSpan = token.textSpan;
			list.Add(tag);
		}

		/// <summary>
		/// Decides the block a '{' opens. Declarations that only share their parent's scope
		/// (extern "C") take the parent's element, so what they hold lands in it.
		/// </summary>
		public void TagCheck()
		{
			TokenInfo token = this.GetActiveToken();
			if (token.type == eTokenType.TOKEN_SEMICOLON || token.type == eTokenType.TOKEN_COMMA)
			{
				this.EmitTags();
				return;
			}
			if (token.type != eTokenType.TOKEN_BRACE_OPEN)
				return;

			ArrayList eff = this.Effective();
			TokenInfo nameToken, argsToken;
			int start;
			eDeclaration decl = this.DecideBlock(eff, out nameToken, out argsToken, out start);
			CodeStep step = this.parser.CPPGetLastStep();
			this.SetupElement(decl, eff, nameToken, argsToken, start, step);
			if (decl == eDeclaration.DECL_NOMANGLE)
				this.theCodeElement = this.parent.theCodeElement;
		}

		private bool IsVariableDecl(ArrayList eff, int nameIndex)
		{
			if (nameIndex == 0)
				return this.bKeptType;
			TokenInfo type = (TokenInfo)eff[nameIndex - 1];
			return this.IsNameToken(type) && this.TypeKeyword(type) == eDeclaration.DECL_NONE;
		}

		/// <summary>
		/// At ';' or ',' (or a '}' ending the statement) a declaration that opens no block becomes
		/// a tag of the statement's element, which EndStatement passes to the parent's element.
		/// </summary>
		private void EmitTags()
		{
			if (this.IsPlainLanguage() || this.bNoDecl || this.bFriend)
				return;
			ArrayList eff = this.Effective();
			int n = eff.Count;
			TokenInfo nameToken, argsToken;
			int start;
			if (this.bExprBodied)
			{
				eDeclaration decl = this.DecideBlock(eff, out nameToken, out argsToken, out start);
				if (decl == eDeclaration.DECL_FUNCTION || decl == eDeclaration.DECL_PROPERTY || decl == eDeclaration.DECL_GETBLOCK || decl == eDeclaration.DECL_SETBLOCK)
				{
					this.SetupElement(decl, eff, nameToken, argsToken, start, this.parser.CPPGetLastStep());
					this.parser.InsertCodeElement(this);
					this.theCodeElement = new CMCodeElement();
					this.declaration = eDeclaration.DECL_NONE;
				}
				return;
			}
			if (this.bExpr || n == 0 || this.parent.declaration == eDeclaration.DECL_PROPERTY)
				return;
			if (this.lang == CMLanguageType.CMLanguageTypeC && !this.inFunction && (this.bKnr || this.IsKnrHead(eff)))
			{
				this.bKnr = true;
				return;
			}
			foreach (TokenInfo t in eff)
			{
				if (this.BlockKeyword(t) != eDeclaration.DECL_NONE || t.keyword == eKeywordId.KEYWORD_NAMESPACE)
				{
					if (n == 2 && t.keyword == eKeywordId.KEYWORD_NAMESPACE && this.lang == CMLanguageType.CMLanguageTypeCSharp)
						this.scope = this.Join(this.scope, ((TokenInfo)eff[1]).name, "");
					return;
				}
			}

			TokenInfo last = (TokenInfo)eff[n - 1];
			TokenInfo before = n >= 2 ? (TokenInfo)eff[n - 2] : null;
			TagType type = this.VariableTagType();
			TokenInfo tagToken = null;
			if (this.parent.declaration == eDeclaration.DECL_ENUM)
			{
				tagToken = ((TokenInfo)eff[0]).type == eTokenType.TOKEN_NAME ? (TokenInfo)eff[0] : null;
				type = TagType.TT_ENUMERATOR;
			}
			else if (last.type == eTokenType.TOKEN_NAME)
			{
				if (this.IsVariableDecl(eff, n - 1))
					tagToken = last;
				if (this.bEvent)
					type = TagType.TT_EVENT;
			}
			else if (last.type == eTokenType.TOKEN_ARGS && before != null)
			{
				ArgsInfo args = this.Args(last);
				ArgsInfo pointer = this.Args(before);
				if (pointer != null && pointer.info.isPointer)
					tagToken = this.IsVariableDecl(eff, n - 2) ? pointer.pointerName : null;
				else if (before.type == eTokenType.TOKEN_NAME && this.IsVariableDecl(eff, n - 2))
				{
					tagToken = before;
					if (this.inFunction)
						tagToken = args.info.isParamList ? null : before;
					else if (this.bDelegate)
						type = TagType.TT_TYPEDEF;
					else if (this.lang == CMLanguageType.CMLanguageTypeCSharp || this.lang == CMLanguageType.CMLanguageTypeJava)
						type = TagType.TT_METHOD;
					else if (args.info.isParamList || this.IsClassBody())
						type = TagType.TT_PROTOTYPE;
				}
				else if (before.type == eTokenType.TOKEN_NAME && n == 2 && this.lang == CMLanguageType.CMLanguageTypeCPP && this.IsClassBody()
					&& before.name.TrimStart('~') == this.parent.theCodeElement.Name)
				{
					tagToken = before;
					type = TagType.TT_PROTOTYPE;
				}
			}
			if (tagToken == null)
				return;
			if (this.bTypedef)
			{
				type = TagType.TT_TYPEDEF;
				if (this.lastTypeElement != null && this.lastTypeElement.Name.Length == 0)
				{
					this.lastTypeElement.Name = tagToken.name;
					this.lastTypeElement.FullName = this.Join(this.scope, tagToken.name, "");
				}
			}
			this.AddTag(this.theCodeElement.tagList, tagToken, type);
			this.bKeptType = true;
		}

		private bool IsClassBody()
		{
			eDeclaration d = this.parent.declaration;
			return d == eDeclaration.DECL_CLASS || d == eDeclaration.DECL_STRUCT || d == eDeclaration.DECL_UNION || d == eDeclaration.DECL_INTERFACE;
		}

		private TagType VariableTagType()
		{
			if (this.inFunction)
				return TagType.TT_LOCAL;
			if (this.IsClassBody())
				return this.lang == CMLanguageType.CMLanguageTypeCSharp || this.lang == CMLanguageType.CMLanguageTypeJava ? TagType.TT_FIELD : TagType.TT_MEMBER;
			return this.bExtern ? TagType.TT_EXTERN_VARIABLE : TagType.TT_VARIABLE;
		}

		/// <summary>
		/// "int f(a, b) int a; char *b; {": a name with a list of lone names, declarations after
		/// it, and only declarations up to the '{' that follows.
		/// </summary>
		private bool IsKnrHead(ArrayList eff)
		{
			int i;
			for (i = 1; i < eff.Count - 1; i++)
			{
				ArgsInfo args = this.Args((TokenInfo)eff[i]);
				if (args != null && args.info.isKnrParamList && ((TokenInfo)eff[i - 1]).type == eTokenType.TOKEN_NAME)
					break;
			}
			if (i >= eff.Count - 1)
				return false;

			CppState saved = this.parser.GetParserState();
			bool bKnr = false;
			int c, prev = ';';
			while ((c = this.SkipWhite()) != -1)
			{
				if (c == '{')
				{
					bKnr = prev == ';';
					break;
				}
				prev = c;
				if (this.parser.IsIdent(c))
				{
					while (this.parser.IsIdent(c = this.ReadChar())) { }
					this.parser.CPPUnGetChar(c);
				}
				else if (c != ';' && c != ',' && c != '*' && c != '[' && c != ']')
					break;
			}
			this.parser.SetParserState(saved);
			this.pass.lastLevel = this.parser.GetDirectiveNestLevel();
			return bKnr;
		}

		/// <summary>
		/// Ends the statement at ';', ',' (keeping the type for the next declarator), a label's
		/// ':' or the '}' of its block. False ends the level too: a '}' in column 0 (brace mode)
		/// closes more than one block.
		/// </summary>
		public bool CheckStatementEnd()
		{
			TokenInfo token = this.GetActiveToken();
			switch (token.type)
			{
				case eTokenType.TOKEN_SEMICOLON:
				case eTokenType.TOKEN_COMMA:
					if (this.bKnr)
						this.AdvanceToken();
					else
						this.EndStatement(token.type == eTokenType.TOKEN_COMMA && this.bKeptType);
					return true;
				case eTokenType.TOKEN_COLON:
					this.EndStatement(false);
					return true;
				case eTokenType.TOKEN_BRACE_CLOSE:
					this.EndBlock(token);
					if (this.pass.pendingCloses > 0)
					{
						this.pass.pendingCloses--;
						return false;
					}
					return true;
			}
			this.AdvanceToken();
			return true;
		}

		/// <summary>
		/// The block's element ends at its closing brace and joins its parent's. After a C or C++
		/// class, struct, union or enum body the statement goes on, since declarators may follow
		/// ("} a, *b;", "typedef struct { } Name;").
		/// </summary>
		private void EndBlock(TokenInfo token)
		{
			bool bElement = this.IsContextualStatement() || this.IsSpecialContextualStatement();
			if (bElement)
			{
				this.theCodeElement.textSpan.iEndLine = token.textSpan.iEndLine;
				this.theCodeElement.textSpan.iEndIndex = token.textSpan.iEndIndex;
				this.parser.InsertCodeElement(this);
			}
			bool bTrailing = (this.lang == CMLanguageType.CMLanguageTypeC || this.lang == CMLanguageType.CMLanguageTypeCPP)
				&& this.IsContextualStatement() && this.declaration != eDeclaration.DECL_NAMESPACE;
			if (bTrailing)
			{
				CMCodeElement type = this.theCodeElement;
				this.Reinit(true);
				this.lastTypeElement = type;
				return;
			}
			this.Reinit(false);
			this.CPPEndStatement();
		}

		private void EndStatement(bool bKeepType)
		{
			this.parser.InsertCodeElement(this);
			this.Reinit(bKeepType);
			if (!bKeepType)
				this.CPPEndStatement();
		}

		private void Reinit(bool bKeepType)
		{
			bool bTypedef = this.bTypedef, bExtern = this.bExtern, bEvent = this.bEvent;
			CMCodeElement typeElement = this.lastTypeElement;

			this.tokens.Clear();
			this.tokens.Add(new TokenInfo());
			this.active = 0;
			this.extras.Clear();
			this.bNoDecl = this.bExpr = this.bTypedef = this.bExtern = this.bExternC = this.bFriend = false;
			this.bEvent = this.bDelegate = this.bKeptType = this.bKnr = this.bLambda = this.bLambdaArgs = false;
			this.bExprBodied = this.bPendingDot = this.bNextQualified = false;
			this.lastTypeElement = null;
			this.theCodeElement = new CMCodeElement();
			this.declaration = eDeclaration.DECL_NONE;
			this.firstTokenParsed = false;
			this.inFunction = this.bInheritedInFunction;
			if (bKeepType)
			{
				this.bKeptType = true;
				this.bTypedef = bTypedef;
				this.bExtern = bExtern;
				this.bEvent = bEvent;
				this.lastTypeElement = typeElement;
			}
		}

		/// <summary>
		/// Tells the preprocessor part that no statement is pending; ReadChar works out again
		/// before each read whether a directive must choose a single branch.
		/// </summary>
		public void CPPEndStatement()
		{
			this.parser.ParserState.resolveRequired = false;
		}

		/// <summary>
		/// Declarations that give their members a context: namespace, class, struct, union,
		/// enum, interface.
		/// </summary>
		public bool IsContextualStatement()
		{
			switch (this.declaration)
			{
				case eDeclaration.DECL_NAMESPACE:
				case eDeclaration.DECL_CLASS:
				case eDeclaration.DECL_STRUCT:
				case eDeclaration.DECL_UNION:
				case eDeclaration.DECL_ENUM:
				case eDeclaration.DECL_INTERFACE:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Blocks that are elements of the map without naming a context: functions, properties,
		/// accessors and statement blocks.
		/// </summary>
		public bool IsSpecialContextualStatement()
		{
			switch (this.declaration)
			{
				case eDeclaration.DECL_FUNCTION:
				case eDeclaration.DECL_PROPERTY:
				case eDeclaration.DECL_GETBLOCK:
				case eDeclaration.DECL_SETBLOCK:
				case eDeclaration.DECL_BRACEBLOCK:
				case eDeclaration.DECL_IFBLOCK:
				case eDeclaration.DECL_ELSEIFBLOCK:
				case eDeclaration.DECL_ELSEBLOCK:
				case eDeclaration.DECL_WHILEBLOCK:
				case eDeclaration.DECL_DOWHILEBLOCK:
				case eDeclaration.DECL_FORBLOCK:
				case eDeclaration.DECL_FOREACHBLOCK:
				case eDeclaration.DECL_SWITCHBLOCK:
				case eDeclaration.DECL_TRYBLOCK:
				case eDeclaration.DECL_CATCHBLOCK:
				case eDeclaration.DECL_FINALLYBLOCK:
					return true;
			}
			return false;
		}

		#endregion
	}
}
