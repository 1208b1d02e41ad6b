/*
 * Holds one parsed code element's name, kind, source span and descriptive strings, with a
 * constructor that sets defaults and a Copy that duplicates every field into a new instance.
 */
using System;

using Lantero.CodeSummarizer.CodeParsers;
using Microsoft.VisualStudio.TextManager.Interop;


namespace Lantero.CodeSummarizer
{
    #region  CodeTag
    public class CodeTag
    {
        public string Name;
        public TagType Type;
        public TextSpan textSpan;
        public bool isFileScope;
        public string fileScope;
        public string access;
        public string implementation;
        public string inheritance;
        public string[] scope = new string[2];
        public string signature;
        public string[] typeRef = new string[2];


        /// <summary>
        /// Only Name and the two slots of scope and typeRef get empty strings; fileScope, access,
        /// implementation, inheritance and signature stay null.
        /// </summary>
        public CodeTag()
        {
            Type = TagType.TT_UNKOWN;
            Name = "";
            scope[0] = "";
            scope[1] = "";
            typeRef[0] = "";
            typeRef[1] = "";
            textSpan.iStartIndex = 0;
            textSpan.iStartLine = 0;
            textSpan.iEndLine = 0;
            textSpan.iEndIndex = 0;
        }


        public CodeTag Copy()
        {
            CodeTag c = new CodeTag();
            c.Name = Name;
            c.Type = Type;
            // TextSpan is a struct, so this assigns a separate copy of the span.
            c.textSpan = textSpan;
            c.isFileScope = isFileScope;
            c.fileScope = fileScope;
            c.access = access;
            c.implementation = implementation;
            c.inheritance = inheritance;
            // Elements are copied into the new instance's own arrays, so editing scope or typeRef
            // on one tag leaves the other unchanged.
            c.scope[0] = scope[0];
            c.scope[1] = scope[1];
            c.signature = signature;
            c.typeRef[0] = typeRef[0];
            c.typeRef[1] = typeRef[1];
            return c;
        }


    }
    #endregion
}
