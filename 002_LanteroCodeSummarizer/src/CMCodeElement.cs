using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// A node in the parsed code tree. Children live in codeElements and each child points back
	/// through Parent; ordering for sorting is by Name, then FullName.
	/// </summary>
	public class CMCodeElement : IComparable
	{
		public CMCodeElement Parent = null;
		public ArrayList codeElements		= new ArrayList();
		public CMElementType Type	= CMElementType.cmCMElementOther;
		public ArrayList tagList	= new ArrayList();
		public string Name			= "";
		public string FullName		= "";
		public TextSpan textSpan;
		public string Comments		= "";
		public int codeModelLevel	= 0;
		public bool bVSParsed		= true;

		/// <summary>
		/// Deep copy: tags and child elements are copied recursively, but Parent is copied by
		/// reference, so the copy and each copied child still point at the original parents.
		/// </summary>
		public CMCodeElement Copy()
		{
			CMCodeElement newEle	= new CMCodeElement();
			newEle.Parent			= this.Parent;
			newEle.Type				= this.Type;
			// TextSpan is a struct, so this copies the span by value.
			newEle.textSpan			= this.textSpan;
			newEle.codeModelLevel	= this.codeModelLevel;
			newEle.Name				= this.Name;
			newEle.FullName			= this.FullName;
			newEle.Comments			= this.Comments;
			newEle.bVSParsed		= this.bVSParsed;
			newEle.tagList			= new ArrayList();

			// Add all tags to element
			for(int index=0; index<this.tagList.Count; index++)
			{
                CodeTag tag = (CodeTag)this.tagList[index];
				CodeTag newTag	= tag.Copy();
				newEle.tagList.Add(newTag);
			}

			// Add elements to element list
			for(int index=0; index<this.codeElements.Count; index++)
			{
                CMCodeElement childEle = (CMCodeElement)this.codeElements[index];
				CMCodeElement childCopy	= childEle.Copy();
				newEle.codeElements.Add(childCopy);
			}
			return newEle;
		}

		/// <summary>
		/// Comparison logic for sorting the tag list.
		/// </summary>
		/// <param name="obj">Object to compare too (another CodeElement to compare too).</param>
		public int CompareTo(object obj)
		{
			// A null argument or one that is not a CMCodeElement compares as equal (0).
			int result = 0;
			if(obj != null)
			{ 
    			if(obj is CMCodeElement)
				{
				    CMCodeElement ele2 = (CMCodeElement)obj;
				    // FullName only breaks ties, e.g. "Foo"/"A.Foo" sorts before "Foo"/"B.Foo".
				    // Both comparisons are culture-sensitive string comparisons.
				    result = Name.CompareTo(ele2.Name);
					if(result == 0)
					{
						if(Name.CompareTo(ele2.Name) == 0)
						result = FullName.CompareTo(ele2.FullName);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Checks if this code element is the one passed in or a child of the one passed in.
		/// </summary>
		/// <param name="parent">Class the code element might be child of.</param>
		/// <returns>True of the code element passed in is the same as this code element or a parent up the chain.</returns>
		public bool IsOrChild(CMCodeElement parent)
		{
			// Check if this IS the same element
			if(this.Equals(parent))
				return true;

			CMCodeElement curChainEle = null;
			
			// Check if this element as a parent
			curChainEle = this.Parent;
			if(curChainEle == null)
				return false;

			// Lets keep it at 50 levels
			int level = 0;

			// Iterate up the chain for element type checking.
			do
			{
				// CMCodeElement does not override Equals here, so this matches only the same
				// instance.
				if(curChainEle.Equals(parent))
					return true;

				curChainEle = curChainEle.Parent;
				if(curChainEle == null)
					return false;

				level ++;
			}
			while(level <= 50);

			// Reached only when the chain is longer than the cap. At most 51 ancestors are
			// checked, so a deeper match or a cyclic Parent chain ends as false.
			return false;

		}

		/// <summary>
		/// Cheks if this code element might be located in a context of 
		/// another code element ie. C# function has a context-parent of a C# class
		/// but C# variable from a function doesn't.
		/// </summary>
		/// <returns>True or false</returns>
		public bool IsContextual()
		{
			// True is valid context
			bool result = false;

			// Loop through all possible element types
			switch(this.Type)
			{
				case(CMElementType.cmCMElementClass):
				case(CMElementType.cmCMElementFunction):
				case(CMElementType.cmCMElementProperty):
				case(CMElementType.cmCMElementNamespace):
				case(CMElementType.cmCMElementEnum):
				case(CMElementType.cmCMElementStruct):
				case(CMElementType.cmCMElementUnion):
				case(CMElementType.cmCMElementEvent):
				case(CMElementType.cmCMElementBraceBlock):
				case(CMElementType.cmCMElementIfBlock):
				case(CMElementType.cmCMElementElseIfBlock):
				case(CMElementType.cmCMElementElseBlock):
				case(CMElementType.cmCMElementWhileBlock):
				case(CMElementType.cmCMElementDoWhileBlock):
				case(CMElementType.cmCMElementForBlock):
				case(CMElementType.cmCMElementForEachBlock):
				case(CMElementType.cmCMElementSwitchBlock):
				case(CMElementType.cmCMElementTryBlock):
				case(CMElementType.cmCMElementCatchBlock):
				case(CMElementType.cmCMElementFinallyBlock):
				case(CMElementType.cmCMElementGetBlock):
				case(CMElementType.cmCMElementSetBlock):
				{
					result = true;
					break;
				}
				// Variables, parameters, attributes, interfaces and delegates never hold context
				// and return false.
				case(CMElementType.cmCMElementVariable):
				{
					break;
				}
				case(CMElementType.cmCMElementParameter):
				{
					break;
				}
				case(CMElementType.cmCMElementAttribute):
				{
					break;
				}
				case(CMElementType.cmCMElementInterface):
				{
					break;
				}
				case(CMElementType.cmCMElementDelegate):
				{
					break;
				}
				default:
				{
					// Any type not listed, including cmCMElementOther (the default Type), trips
					// this in debug builds and returns false.
					Debug.Assert(false);
					break;
				}
			}
			return result;
		}
	}
}
