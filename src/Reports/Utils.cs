using System;

namespace Zalvario.Rps.Reporting.Pelletor.Reports
{
    /// <summary>
    /// Helpers of the reports.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// Returns the message of the innermost exception.
        /// </summary>
        public static string GetInnerMessage(Exception exception)
        {
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            return exception.Message;
        }
    }
}
