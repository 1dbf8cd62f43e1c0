/*
 * Checks the order number route value and returns an error text, or an empty string when the value
 * is accepted.
 */
using System;
using System.Text;

namespace Quadavan.CaseStateApi.OrderHistory
{
    /// <summary>
    ///  Validator for SAPOrderNumber
    /// </summary>
    public static class CaseStateOrderHistorySearchValidator
    {
        private const String INVALID_INPUT_STR = "Invalid input: ";
        public static String ValidateData(String input)
        {
            // Null or empty input gets its own message before any parsing.
            if (String.IsNullOrEmpty(input))
                return INVALID_INPUT_STR+"empty SapOrderNumber";
            long parsedNumber = 0;
            // long.TryParse accepts a sign and surrounding whitespace, so "-5" passes. Anything
            // beyond long range, such as a 20-digit number, fails.
            bool validLongFlag = long.TryParse(input, out parsedNumber);

            StringBuilder sb = new StringBuilder(); 
            if (!validLongFlag)
            {
                sb.Append(INVALID_INPUT_STR).Append("SapOrderNumber must be a number");
            }



            return sb.ToString();
        }
    }
}
