using System;

namespace Lantero.CodeSummarizer
{
    /// <summary>
    /// The string constants exist because attribute arguments must be compile time constants; the
    /// Guid fields are parsed from the same strings so the two forms stay in sync.
    /// </summary>
    static class GuidList
    {
        // guids with a string representation to facilitate references from native code
        public const string guidCodeSummarizerPkgString = "224ad1aa-7b93-4a27-a74a-44e45c0576d0";
        /// <summary>
        /// Must match the command set GUID in the command table, because the menu command is built
        /// from it in Initialize.
        /// </summary>
        public const string guidCodeSummarizerCmdSetString = "224f7df0-c438-4411-b02d-b66885d7dabd";
        public const string guidToolWindowPersistanceString = "290ff42a-19e6-4cc6-bace-2d707c7722b0";

        // guids that are used from managed code
        public static readonly Guid guidCodeSummarizerPkg = new Guid(guidCodeSummarizerPkgString);
        public static readonly Guid guidCodeSummarizerCmdSet = new Guid(guidCodeSummarizerCmdSetString);
        public static readonly Guid guidToolWindowPersistance = new Guid(guidToolWindowPersistanceString);
    }
}
