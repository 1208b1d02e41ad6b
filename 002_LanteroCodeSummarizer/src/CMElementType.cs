/*
 * Names the kinds of element the code map can hold, from namespaces and types down to statement
 * blocks and property accessors.
 */
namespace Lantero.CodeSummarizer
{
	/// <summary>
	/// The kinds of elements in the parsed code tree.
	/// </summary>
	public enum CMElementType
	{
		/// <summary>
		/// Values are implicit and count up from 0 here, so inserting a member shifts every later
		/// value.
		/// </summary>
		cmCMElementOther,
		cmCMElementNamespace,
		cmCMElementClass,
		cmCMElementStruct,
		cmCMElementUnion,
		cmCMElementEnum,
		cmCMElementInterface,
		cmCMElementFunction,
		cmCMElementProperty,
		cmCMElementVariable,
		cmCMElementParameter,
		cmCMElementAttribute,
		cmCMElementDelegate,
		cmCMElementEvent,
		cmCMElementCommentBlock,
		cmCMElementBraceBlock,
		cmCMElementIfBlock,
		cmCMElementElseIfBlock,
		cmCMElementElseBlock,
		cmCMElementWhileBlock,
		cmCMElementDoWhileBlock,
		cmCMElementForBlock,
		cmCMElementForEachBlock,
		cmCMElementSwitchBlock,
		cmCMElementTryBlock,
		cmCMElementCatchBlock,
		cmCMElementFinallyBlock,
		cmCMElementGetBlock,
		cmCMElementSetBlock
	}
}
