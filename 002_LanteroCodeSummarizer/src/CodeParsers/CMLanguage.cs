/*
 * Maps source file extensions to a language, tells header files apart, and answers per-language
 * keyword and tag-kind lookups from static hash tables. The static constructor creates every table
 * and fills the extension, header and tag tables. The four keyword tables stay empty until
 * BuildKeywordHash is called, so before that the two-argument LookupKeyword returns KEYWORD_NONE
 * for every name. Callers turn an extension into a CMLanguageType with GetFileLanguageType, then
 * pass that type to HasTagType, LookupKeyword or GetTagTypeName. C and C++ share one tag table; C#
 * has its own.
 */
using System;
using System.Collections;

namespace Lantero.CodeSummarizer.CodeParsers
{
	/// <summary>
	/// CMLanguaue 的 Summary。
	/// </summary>
	public class CMLanguage
	{
		/// <summary>
		/// All state and lookups are static, so an instance carries no data of its own; the static
		/// constructor runs before the first use of the type whether or not one is created.
		/// </summary>
		public CMLanguage()
		{
		}
		
		/// <summary>
		/// Keys are lowercase extensions with the leading dot, and values are boxed CMLanguageType.
		/// GetFileLanguageType lowercases its input before the lookup, so these keys must stay
		/// lowercase to be found.
		/// </summary>
		static Hashtable LanguageExtension;
		/// <summary>
		/// Extensions that IsHeaderFile treats as headers, matched against a trimmed, lowercased
		/// extension.
		/// </summary>
		static ArrayList IncludeFileExtension;

		/// <summary>
		/// Keyed by boxed TagType and valued by the lowercase name shown for that kind; used for
		/// both C and C++.
		/// </summary>
		static Hashtable CTagDefinition;
		/// <summary>
		/// Same layout as CTagDefinition, holding the kinds used for C#, such as event, property
		/// and method.
		/// </summary>
		static Hashtable CSTagDefinition;
		
		/// <summary>
		/// Each keyword table maps a keyword spelling, matched case-sensitively, to its eKeywordId,
		/// and stays empty until BuildKeywordHash fills it.
		/// </summary>
		static Hashtable KeywordTable_C;
		static Hashtable KeywordTable_CPP;
		static Hashtable KeywordTable_CSharp;
		static Hashtable KeywordTable_Java;
		
		/// <summary>
		/// The collections must exist before the Init methods run, since those methods add straight
		/// into them. The extension, header and tag tables are filled here.
		/// </summary>
		static CMLanguage()
		{
			LanguageExtension 	 = new Hashtable ();	
			IncludeFileExtension = new ArrayList();
			
			CTagDefinition		 = new Hashtable();
			CSTagDefinition		 = new Hashtable();
			
			KeywordTable_C	     = new Hashtable();
			KeywordTable_CPP     = new Hashtable();
			KeywordTable_CSharp  = new Hashtable();
			KeywordTable_Java    = new Hashtable();

			// Hashtable.Add throws ArgumentException on a key already present, so each Init method
			// may run only once against these fresh tables; calling one again later would throw.
			InitLanguageExtension();
			InitIncludeFileExtension();
			InitCTagDefinition();
			InitCSTagDefinition();
			
		}

		/// <summary>
		/// .h maps to C++ rather than C, so a plain header gets the C++ rules. .bas maps to VB,
		/// which has no keyword or tag table in this class.
		/// </summary>
		protected static void InitLanguageExtension()
		{
			LanguageExtension.Add(".c",		CMLanguageType.CMLanguageTypeC);
			LanguageExtension.Add(".c++",	CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".cc",	CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".cp",	CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".cpp",	CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".cxx",	CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".h",		CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".h++",	CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".hh",	CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".hp",	CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".hpp",	CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".hxx",	CMLanguageType.CMLanguageTypeCPP);
			LanguageExtension.Add(".cs",	CMLanguageType.CMLanguageTypeCSharp);
			LanguageExtension.Add(".bas",	CMLanguageType.CMLanguageTypeVB);
		}

		/// <summary>
		/// .inc and .def count as headers here but have no entry in LanguageExtension, so
		/// GetFileLanguageType reports them as unknown.
		/// </summary>
		protected static void InitIncludeFileExtension()
		{
			IncludeFileExtension.Add(".h");
			IncludeFileExtension.Add(".H");
			IncludeFileExtension.Add(".hh");
			IncludeFileExtension.Add(".hpp");
			IncludeFileExtension.Add(".hxx");
			IncludeFileExtension.Add(".h++");
			IncludeFileExtension.Add(".inc");
			IncludeFileExtension.Add(".def");
		}

		/// <summary>
		/// The string values are what GetTagTypeName returns; HasTagType only checks whether a key
		/// is present.
		/// </summary>
		protected static void InitCTagDefinition()
		{
			CTagDefinition.Add(TagType.TT_CLASS,			"class");
			CTagDefinition.Add(TagType.TT_DEFINE,			"macro");
			CTagDefinition.Add(TagType.TT_ENUMERATOR,		"enumerator");
			CTagDefinition.Add(TagType.TT_FUNCTION,			"function");
			CTagDefinition.Add(TagType.TT_ENUMERATION,		"enum");
			CTagDefinition.Add(TagType.TT_LOCAL,			"local");
			CTagDefinition.Add(TagType.TT_MEMBER,			"member");
			CTagDefinition.Add(TagType.TT_NAMESPACE,		"namespace");
			CTagDefinition.Add(TagType.TT_PROTOTYPE,		"prototype");
			CTagDefinition.Add(TagType.TT_STRUCT,			"struct");
			CTagDefinition.Add(TagType.TT_TYPEDEF,			"typedef");
			CTagDefinition.Add(TagType.TT_UNION,			"union");
			CTagDefinition.Add(TagType.TT_VARIABLE,			"variable");
			CTagDefinition.Add(TagType.TT_EXTERN_VARIABLE,	"externvar");
		}

		/// <summary>
		/// C# has no prototype, union, variable or extern-variable kinds here, so HasTagType
		/// answers false for those under C#.
		/// </summary>
		protected static void InitCSTagDefinition()
		{
			CSTagDefinition.Add(TagType.TT_CLASS,			"class");
			CSTagDefinition.Add(TagType.TT_DEFINE,			"macro");
			CSTagDefinition.Add(TagType.TT_ENUMERATOR,		"enumerator");
			CSTagDefinition.Add(TagType.TT_EVENT,			"event");
			CSTagDefinition.Add(TagType.TT_FIELD,			"field");
			CSTagDefinition.Add(TagType.TT_ENUMERATION,		"enum");
			CSTagDefinition.Add(TagType.TT_INTERFACE,		"interface");
			CSTagDefinition.Add(TagType.TT_LOCAL,			"local");
			CSTagDefinition.Add(TagType.TT_METHOD,			"method");
			CSTagDefinition.Add(TagType.TT_NAMESPACE,		"namespace");
			CSTagDefinition.Add(TagType.TT_PROPERTY,		"property");
			CSTagDefinition.Add(TagType.TT_STRUCT,			"struct");
			CSTagDefinition.Add(TagType.TT_TYPEDEF,			"typedef");
		}

		/// <summary>
		/// Returns whether the language's tag table holds the kind. tagtype arrives as an int and
		/// is cast to TagType because the tables are keyed by boxed TagType, and a boxed int never
		/// equals one. Example: C# with TT_PROPERTY gives true, C++ with TT_PROPERTY gives false,
		/// and Java or VB give false for every kind.
		/// </summary>
		public static bool HasTagType(CMLanguageType lang, int tagtype)
		{
			bool bHas = false;

			if( lang==CMLanguageType.CMLanguageTypeC
				|| lang==CMLanguageType.CMLanguageTypeCPP)
			{
				if (CTagDefinition.Contains((TagType)tagtype))
				{
					bHas = true;
				}
			}
			else if(lang==CMLanguageType.CMLanguageTypeCSharp)
			{
				if (CSTagDefinition.Contains((TagType)tagtype))
				{
					bHas = true;
				}
			}
			 
			return bHas;
		}

		/// <summary>
		/// Trims and lowercases the extension, then looks it up. An empty result, or an extension
		/// not in LanguageExtension, gives CMLanguageTypeUnKnown. Example: " .CPP " becomes ".cpp"
		/// and yields CMLanguageTypeCPP, while ".java" yields unknown because no Java entry is
		/// registered. A null argument throws NullReferenceException at Clone.
		/// </summary>
		public static CMLanguageType GetFileLanguageType(string fileExt)
		{

			// Strings are immutable, so Trim and ToLower produce new strings and the caller's
			// value is never changed.
			string s = (string)fileExt.Clone();
			s = s.Trim();
			s = s.ToLower();
			if(s.Length==0)
			{
				return CMLanguageType.CMLanguageTypeUnKnown;
			}
			else
			{
				if (LanguageExtension.Contains(s))
				{
					return (CMLanguageType)LanguageExtension[s];;
				}
			}
				
			return CMLanguageType.CMLanguageTypeUnKnown;	
		}

		/// <summary>
		/// Normalises the extension the same way as GetFileLanguageType and returns true when the
		/// result is in IncludeFileExtension. An empty or all-whitespace extension also returns
		/// true, so a file with no extension counts as a header.
		/// </summary>
		public static bool IsHeaderFile(string fileExt)
		{
			string s = (string)fileExt.Clone();
			s = s.Trim();
			s = s.ToLower();
			bool bHeader = false;
			if(s.Length==0)
			{
				return true;
			}
			if(IncludeFileExtension.Contains(s))
			{
				 bHeader=true;
			}
			
			return bHeader;
		}

		/// <summary>
		/// Picks the keyword table for the language and returns the id for the trimmed name. It
		/// returns KEYWORD_NONE for languages without a table, for unknown names, and whenever
		/// BuildKeywordHash has not run yet.
		/// </summary>
		public static eKeywordId LookupKeyword(string name, CMLanguageType lang)
		{
			eKeywordId ret = eKeywordId.KEYWORD_NONE;
			Hashtable table = null;
			// Only surrounding whitespace is removed and case is kept. Example: "  BOOL " matches
			// in the C++ table but not in the C table, and "Int" matches in no table.
			string tmpname = name.Trim();
			switch(lang)
			{
				case CMLanguageType.CMLanguageTypeC:
					table = KeywordTable_C;
					break;
				case CMLanguageType.CMLanguageTypeCPP:
					table = KeywordTable_CPP;
					break;
				case CMLanguageType.CMLanguageTypeCSharp:
					table = KeywordTable_CSharp;
					break;
				case CMLanguageType.CMLanguageTypeJava:
					table = KeywordTable_Java;
					break;
				default:
					table = null;
					break;
			}

			if(table==null)
			{
				return ret;
			}

			if (table.ContainsKey(tmpname))
			{
				ret = (eKeywordId)table[tmpname];
			}
			else
			{
				ret = eKeywordId.KEYWORD_NONE;
			}

			return ret;
		}

		/// <summary>
		/// Fills all four keyword tables. Each builder clears its table first, so calling this
		/// again rebuilds the tables instead of throwing on duplicate keys. It must run before the
		/// two-argument LookupKeyword can return anything but KEYWORD_NONE.
		/// </summary>
		public static void BuildKeywordHash()
		{
			BuildKeywordHash_C(KeywordTable_C);
			BuildKeywordHash_CPP(KeywordTable_CPP);
			BuildKeywordHash_CSharp(KeywordTable_CSharp);
			BuildKeywordHash_Java(KeywordTable_Java);
		}

		/// <summary>
		/// Replaces the contents of the given table with the C keywords. Any Hashtable can be
		/// passed, so the same list can fill a table the caller owns.
		/// </summary>
		public static void BuildKeywordHash_C(Hashtable table)
		{
			table.Clear();								
			table.Add("__attribute__",	eKeywordId.KEYWORD_ATTRIBUTE);	
			table.Add("array",			eKeywordId.KEYWORD_ARRAY);	
			table.Add("bool",			eKeywordId.KEYWORD_BOOL);	
			table.Add("case",			eKeywordId.KEYWORD_CASE);	
			table.Add("char",			eKeywordId.KEYWORD_CHAR);	
			table.Add("const",			eKeywordId.KEYWORD_CONST);	
			table.Add("do",				eKeywordId.KEYWORD_DO);	
			table.Add("default",		eKeywordId.KEYWORD_DEFAULT);	
			table.Add("double",			eKeywordId.KEYWORD_DOUBLE);	
			table.Add("else",			eKeywordId.KEYWORD_ELSE);	
			table.Add("enum",			eKeywordId.KEYWORD_ENUM);	
			table.Add("extern",			eKeywordId.KEYWORD_EXTERN);	
			table.Add("float",			eKeywordId.KEYWORD_FLOAT);	
			table.Add("for",			eKeywordId.KEYWORD_FOR);	
			table.Add("goto",			eKeywordId.KEYWORD_GOTO);	
			table.Add("if",				eKeywordId.KEYWORD_IF);	
			table.Add("int",			eKeywordId.KEYWORD_INT);	
			table.Add("long",			eKeywordId.KEYWORD_LONG);	
			table.Add("register",		eKeywordId.KEYWORD_REGISTER);	
			table.Add("return",			eKeywordId.KEYWORD_RETURN);	
			table.Add("short",			eKeywordId.KEYWORD_SHORT);	
			table.Add("signed",			eKeywordId.KEYWORD_SIGNED);	
			table.Add("static",			eKeywordId.KEYWORD_STATIC);	
			table.Add("struct",			eKeywordId.KEYWORD_STRUCT);	
			table.Add("switch",			eKeywordId.KEYWORD_SWITCH);	
			table.Add("typedef",		eKeywordId.KEYWORD_TYPEDEF);	
			table.Add("union",			eKeywordId.KEYWORD_UNION);	
			table.Add("unsigned",		eKeywordId.KEYWORD_UNSIGNED);	
			table.Add("void",			eKeywordId.KEYWORD_VOID);	
			table.Add("volatile",		eKeywordId.KEYWORD_VOLATILE);	
			table.Add("wchar_t",		eKeywordId.KEYWORD_WCHAR_T);	
			table.Add("while",			eKeywordId.KEYWORD_WHILE);
		}

		/// <summary>
		/// The C++ list also maps "BOOL" and "__abstract", which gives two spellings each for
		/// KEYWORD_BOOL and KEYWORD_ABSTRACT.
		/// </summary>
		public static void BuildKeywordHash_CPP(Hashtable table)
		{
			table.Clear();
			table.Add("abstract",		eKeywordId.KEYWORD_ABSTRACT);
			table.Add("__abstract",		eKeywordId.KEYWORD_ABSTRACT);
			table.Add("array",			eKeywordId.KEYWORD_ARRAY);
			table.Add("__attribute__",	eKeywordId.KEYWORD_ATTRIBUTE);
			table.Add("bool",			eKeywordId.KEYWORD_BOOL);
			table.Add("BOOL",			eKeywordId.KEYWORD_BOOL);
			table.Add("case",			eKeywordId.KEYWORD_CASE);
			table.Add("catch",			eKeywordId.KEYWORD_CATCH);
			table.Add("char",			eKeywordId.KEYWORD_CHAR);
			table.Add("class",			eKeywordId.KEYWORD_CLASS);
			table.Add("const",			eKeywordId.KEYWORD_CONST);
			table.Add("do",				eKeywordId.KEYWORD_DO);
			table.Add("default",		eKeywordId.KEYWORD_DEFAULT);
			table.Add("delete",			eKeywordId.KEYWORD_DELETE);
			table.Add("double",			eKeywordId.KEYWORD_DOUBLE);
			table.Add("else",			eKeywordId.KEYWORD_ELSE);
			table.Add("enum",			eKeywordId.KEYWORD_ENUM);
			table.Add("explicit",		eKeywordId.KEYWORD_EXPLICIT);
			table.Add("extern",			eKeywordId.KEYWORD_EXTERN);
			table.Add("finally",		eKeywordId.KEYWORD_FINALLY);
			table.Add("float",			eKeywordId.KEYWORD_FLOAT);
			table.Add("for",			eKeywordId.KEYWORD_FOR);
			table.Add("friend",			eKeywordId.KEYWORD_FRIEND);
			table.Add("goto",			eKeywordId.KEYWORD_GOTO);
			table.Add("if",				eKeywordId.KEYWORD_IF);
			table.Add("inline",			eKeywordId.KEYWORD_INLINE);
			table.Add("int",			eKeywordId.KEYWORD_INT);
			table.Add("long",			eKeywordId.KEYWORD_LONG);
			table.Add("mutable",		eKeywordId.KEYWORD_MUTABLE);
			table.Add("namespace",		eKeywordId.KEYWORD_NAMESPACE);
			table.Add("new",			eKeywordId.KEYWORD_NEW);
			table.Add("operator",		eKeywordId.KEYWORD_OPERATOR);
			table.Add("overload",		eKeywordId.KEYWORD_OVERLOAD);
			table.Add("private",		eKeywordId.KEYWORD_PRIVATE);
			table.Add("protected",		eKeywordId.KEYWORD_PROTECTED);
			table.Add("public",			eKeywordId.KEYWORD_PUBLIC);
			table.Add("register",		eKeywordId.KEYWORD_REGISTER);
			table.Add("return",			eKeywordId.KEYWORD_RETURN);
			table.Add("short",			eKeywordId.KEYWORD_SHORT);
			table.Add("signed",			eKeywordId.KEYWORD_SIGNED);
			table.Add("static",			eKeywordId.KEYWORD_STATIC);
			table.Add("struct",			eKeywordId.KEYWORD_STRUCT);
			table.Add("switch",			eKeywordId.KEYWORD_SWITCH);
			table.Add("template",		eKeywordId.KEYWORD_TEMPLATE);
			table.Add("this",			eKeywordId.KEYWORD_THIS);
			table.Add("throw",			eKeywordId.KEYWORD_THROW);
			table.Add("try",			eKeywordId.KEYWORD_TRY);
			table.Add("typedef",		eKeywordId.KEYWORD_TYPEDEF);
			table.Add("typename",		eKeywordId.KEYWORD_TYPENAME);
			table.Add("union",			eKeywordId.KEYWORD_UNION);
			table.Add("unsigned",		eKeywordId.KEYWORD_UNSIGNED);
			table.Add("using",			eKeywordId.KEYWORD_USING);
			table.Add("virtual",		eKeywordId.KEYWORD_VIRTUAL);
			table.Add("void",			eKeywordId.KEYWORD_VOID);
			table.Add("volatile",		eKeywordId.KEYWORD_VOLATILE);
			table.Add("wchar_t",		eKeywordId.KEYWORD_WCHAR_T);
			table.Add("while",			eKeywordId.KEYWORD_WHILE);
		}

		public static void BuildKeywordHash_CSharp(Hashtable table)
		{
			table.Clear();
			table.Add("array",			eKeywordId.KEYWORD_ARRAY);
			table.Add("__attribute__",	eKeywordId.KEYWORD_ATTRIBUTE);
			
			table.Add("abstract",		eKeywordId.KEYWORD_ABSTRACT);
			table.Add("bool",			eKeywordId.KEYWORD_BOOL);
			table.Add("case",			eKeywordId.KEYWORD_CASE);
			table.Add("catch",			eKeywordId.KEYWORD_CATCH);
			table.Add("char",			eKeywordId.KEYWORD_CHAR);
			table.Add("class",			eKeywordId.KEYWORD_CLASS);
			table.Add("const",			eKeywordId.KEYWORD_CONST);
			table.Add("do",				eKeywordId.KEYWORD_DO);
			table.Add("default",		eKeywordId.KEYWORD_DEFAULT);
			table.Add("delegate",		eKeywordId.KEYWORD_DELEGATE);
			table.Add("double",			eKeywordId.KEYWORD_DOUBLE);
			table.Add("else",			eKeywordId.KEYWORD_ELSE);
			table.Add("enum",			eKeywordId.KEYWORD_ENUM);
			table.Add("event",			eKeywordId.KEYWORD_EVENT);
			table.Add("explicit",		eKeywordId.KEYWORD_EXPLICIT);
			table.Add("extern",			eKeywordId.KEYWORD_EXTERN);
			table.Add("finally",		eKeywordId.KEYWORD_FINALLY);
			table.Add("float",			eKeywordId.KEYWORD_FLOAT);
			table.Add("for",			eKeywordId.KEYWORD_FOR);
			table.Add("foreach",		eKeywordId.KEYWORD_FOREACH);
			table.Add("goto",			eKeywordId.KEYWORD_GOTO);
			table.Add("if",				eKeywordId.KEYWORD_IF);
			table.Add("in",				eKeywordId.KEYWORD_IN);
			table.Add("int",			eKeywordId.KEYWORD_INT);
			table.Add("interface",		eKeywordId.KEYWORD_INTERFACE);
			table.Add("internal",		eKeywordId.KEYWORD_INTERNAL);
			table.Add("long",			eKeywordId.KEYWORD_LONG);
			table.Add("namespace",		eKeywordId.KEYWORD_NAMESPACE);
			table.Add("new",			eKeywordId.KEYWORD_NEW);
			table.Add("operator",		eKeywordId.KEYWORD_OPERATOR);
			table.Add("override",		eKeywordId.KEYWORD_OVERRIDE);
			table.Add("private",		eKeywordId.KEYWORD_PRIVATE);
			table.Add("protected",		eKeywordId.KEYWORD_PROTECTED);
			table.Add("public",			eKeywordId.KEYWORD_PUBLIC);
			
			table.Add("return",			eKeywordId.KEYWORD_RETURN);
			table.Add("short",			eKeywordId.KEYWORD_SHORT);
			table.Add("static",			eKeywordId.KEYWORD_STATIC);
			table.Add("string",			eKeywordId.KEYWORD_STRING);
			table.Add("struct",			eKeywordId.KEYWORD_STRUCT);
			table.Add("switch",			eKeywordId.KEYWORD_SWITCH);
			table.Add("this",			eKeywordId.KEYWORD_THIS);
			table.Add("throw",			eKeywordId.KEYWORD_THROW);
			table.Add("try",			eKeywordId.KEYWORD_TRY);
			table.Add("typedef",		eKeywordId.KEYWORD_TYPEDEF);
			table.Add("uint",			eKeywordId.KEYWORD_UINT);
			table.Add("ulong",			eKeywordId.KEYWORD_ULONG);
			table.Add("unsigned",		eKeywordId.KEYWORD_UNSIGNED);
			table.Add("ushort",			eKeywordId.KEYWORD_USHORT);
			table.Add("using",			eKeywordId.KEYWORD_USING);
			table.Add("virtual",		eKeywordId.KEYWORD_VIRTUAL);
			table.Add("void",			eKeywordId.KEYWORD_VOID);
			table.Add("volatile",		eKeywordId.KEYWORD_VOLATILE);
			table.Add("wchar_t",		eKeywordId.KEYWORD_WCHAR_T);
			table.Add("while",			eKeywordId.KEYWORD_WHILE);

		}

		/// <summary>
		/// "boolean" is stored under KEYWORD_BOOL, the same id that C, C++ and C# use for "bool",
		/// so one id covers both spellings.
		/// </summary>
		public static void BuildKeywordHash_Java(Hashtable table)
		{
			table.Clear();
			table.Add("array",			eKeywordId.KEYWORD_ARRAY);

			table.Add("abstract",		eKeywordId.KEYWORD_ABSTRACT);
			table.Add("boolean",		eKeywordId.KEYWORD_BOOL);
			table.Add("byte",			eKeywordId.KEYWORD_BYTE);
			table.Add("case",			eKeywordId.KEYWORD_CASE);
			table.Add("catch",			eKeywordId.KEYWORD_CATCH);
			table.Add("char",			eKeywordId.KEYWORD_CHAR);
			table.Add("class",			eKeywordId.KEYWORD_CLASS);
			table.Add("const",			eKeywordId.KEYWORD_CONST);
			table.Add("do",				eKeywordId.KEYWORD_DO);
			table.Add("default",		eKeywordId.KEYWORD_DEFAULT);
			table.Add("double",			eKeywordId.KEYWORD_DOUBLE);
			table.Add("else",			eKeywordId.KEYWORD_ELSE);
			table.Add("enum",			eKeywordId.KEYWORD_ENUM);
			table.Add("extends",		eKeywordId.KEYWORD_EXTENDS);
			table.Add("final",			eKeywordId.KEYWORD_FINAL);
			table.Add("finally",		eKeywordId.KEYWORD_FINALLY);
			table.Add("float",			eKeywordId.KEYWORD_FLOAT);
			table.Add("for",			eKeywordId.KEYWORD_FOR);
			table.Add("goto",			eKeywordId.KEYWORD_GOTO);
			table.Add("if",				eKeywordId.KEYWORD_IF);
			table.Add("implements",		eKeywordId.KEYWORD_IMPLEMENTS);
			table.Add("import",			eKeywordId.KEYWORD_IMPORT);
			table.Add("int",			eKeywordId.KEYWORD_INT);
			table.Add("interface",		eKeywordId.KEYWORD_INTERFACE);
			table.Add("long",			eKeywordId.KEYWORD_LONG);
			table.Add("new",			eKeywordId.KEYWORD_NEW);
			table.Add("operator",		eKeywordId.KEYWORD_OPERATOR);
			table.Add("override",		eKeywordId.KEYWORD_OVERRIDE);
			table.Add("package",		eKeywordId.KEYWORD_PACKAGE);
			table.Add("private",		eKeywordId.KEYWORD_PRIVATE);
			table.Add("protected",		eKeywordId.KEYWORD_PROTECTED);
			table.Add("public",			eKeywordId.KEYWORD_PUBLIC);
			table.Add("return",			eKeywordId.KEYWORD_RETURN);
			table.Add("short",			eKeywordId.KEYWORD_SHORT);
			table.Add("static",			eKeywordId.KEYWORD_STATIC);
			table.Add("string",			eKeywordId.KEYWORD_STRING);
			table.Add("switch",			eKeywordId.KEYWORD_SWITCH);
			table.Add("this",			eKeywordId.KEYWORD_THIS);
			table.Add("throw",			eKeywordId.KEYWORD_THROW);
			table.Add("throws",			eKeywordId.KEYWORD_THROWS);
			table.Add("transient",		eKeywordId.KEYWORD_TRANSIENT);
			table.Add("try",			eKeywordId.KEYWORD_TRY);
			table.Add("void",			eKeywordId.KEYWORD_VOID);
			table.Add("volatile",		eKeywordId.KEYWORD_VOLATILE);
			table.Add("while",			eKeywordId.KEYWORD_WHILE);
		}

		public static eKeywordId LookupKeyword(string name)
		{
			return eKeywordId.KEYWORD_ABSTRACT ;
		}

		/// <summary>
		/// Returns the display name of a tag kind for the language, or an empty string when the
		/// language has no table or the kind is missing from it. Example: TT_CLASS with C++ gives
		/// "class", and TT_PROPERTY with C gives "".
		/// </summary>
		public static string  GetTagTypeName(TagType type, CMLanguageType lang)
		{
			string name = "";
			Hashtable table = null;
			switch(lang)
			{
				case CMLanguageType.CMLanguageTypeC:
					table = CTagDefinition;
					break;
				
				case CMLanguageType.CMLanguageTypeCPP:
					table = CTagDefinition;
					break;
					
				case CMLanguageType.CMLanguageTypeCSharp:
					table = CSTagDefinition;
					break;

				case CMLanguageType.CMLanguageTypeJava:
					table = KeywordTable_Java;
					break;

				default:
					table = null;
					break;
			}

			if(table==null)
			{
				return name;
			}

			if (table.ContainsKey(type))
			{
				name = (string)table[type];
			}

			return name;
		}
	}
}
