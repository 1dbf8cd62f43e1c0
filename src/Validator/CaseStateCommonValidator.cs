using System;
using Microsoft.AspNetCore.Http;

namespace Quadavan.CaseStateApi.Validator
{
    /// <summary>
    ///  Validator for the checks that every request must pass
    /// </summary>
    public static class CaseStateCommonValidator
    {
        private const String INVALID_INPUT_STR = "Invalid input: ";
        private const String ClientIdHeader = "X-Client-ID";

        /// <summary>
        /// Returns an empty string when the request carries a non-empty X-Client-ID header,
        /// otherwise a message starting "Invalid input: ".
        /// </summary>
        public static String ValidateData(HttpRequest req)
        {
            if (String.IsNullOrEmpty(req.Headers[ClientIdHeader]))
                return INVALID_INPUT_STR + "missing " + ClientIdHeader + " header";
            return "";
        }
    }
}
