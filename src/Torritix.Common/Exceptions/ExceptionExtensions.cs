using System;
using System.Text;

namespace Torritix.Common.Exceptions
{
    /// <summary>
    /// Text of exceptions for the user.
    /// </summary>
    public static class ExceptionExtensions
    {
        #region Methods
        /// <summary>
        /// Gets the exception and each of its inner exceptions in turn, the type and the message of each on a line.
        /// </summary>
        /// <param name="exception">The outermost exception.</param>
        /// <returns>The text.</returns>
        public static string ToStringWithInners(this Exception exception)
        {
            StringBuilder sbText = new StringBuilder();
            for (Exception exceptionInner = exception; exceptionInner != null; exceptionInner = exceptionInner.InnerException)
            {
                sbText.AppendLine(exceptionInner.GetType().FullName + ": " + exceptionInner.Message);
            }

            return sbText.ToString();
        }
        #endregion
    }
}
