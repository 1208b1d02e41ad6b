/*
 * Defines three exception types deriving from ApplicationException that differ only by type, so
 * callers can catch each case separately; each carries a message and can optionally wrap an inner
 * exception as its cause.
 */
using System;
using EnvDTE;

namespace Lantero.CodeSummarizer.CodeParsers
{
    public class ExceptionFormattingError : System.ApplicationException
    {
        public ExceptionFormattingError(string message) : base(message) { }
        /// <summary>
        /// Keeps the original exception as InnerException so its details and stack trace survive.
        /// </summary>
        public ExceptionFormattingError(string message, Exception innerException) : base(message, innerException) { }
    }


    public class ExceptionBraceFormattingError : System.ApplicationException
    {
        public ExceptionBraceFormattingError(string message) : base(message) { }
        public ExceptionBraceFormattingError(string message, Exception innerException) : base(message, innerException) { }
    }


    public class ExceptionEOF : System.ApplicationException
    {
        public ExceptionEOF(string message) : base(message) { }
        public ExceptionEOF(string message, Exception innerException) : base(message, innerException) { }
    }
}
