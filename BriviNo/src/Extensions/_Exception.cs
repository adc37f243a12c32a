/*
 * Turns an exception and its whole chain of inner exceptions into a single log string, one part
 * per exception.
 */
using System;
using System.Text;

namespace BriviNo.Extensions
{

    /// <remarks>
    /// Extensions for <see cref="Exception"/>.
    /// </remarks>
    public static class _Exception
    {
        public static string MakeLogString(this Exception _Exception, bool _AppendStackTrace = true)
        {
            // The outer exception starts the text as "Type: Message", and each inner exception
            // follows on its own line.
            var sb = new StringBuilder(_Exception.GetType()?.ToString() + ": " + _Exception.Message);
            if (_AppendStackTrace)
                sb.Append("\n" + _Exception.StackTrace);

            var innerEx = _Exception.InnerException;
            // Walks inner exceptions until the chain ends, with no depth limit.
            while (innerEx != null)
            {
                sb.Append($"\nInnerException {innerEx.GetType()}: {innerEx.Message}");
                if (_AppendStackTrace)
                    sb.Append("\n" + innerEx.StackTrace);
                innerEx = innerEx.InnerException;
            }

            return sb.ToString();
        }
    }
}
