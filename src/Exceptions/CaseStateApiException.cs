using System;

namespace Quadavan.CaseStateApi.Exceptions
{
    /// <summary>
    /// Raised for data errors and repository failures; the search function answers it with a 500.
    /// </summary>
    public class CaseStateApiException : Exception
    {
        public CaseStateApiException(string message) : base(message)
        {
        }

        public CaseStateApiException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
