/*
 * Reads optional sorting, paging and sigma settings from the request query string. Each getter
 * reads one named key on its own and falls back to a default when the value is missing or does not
 * parse.
 */
using System;
using Microsoft.AspNetCore.Http;

namespace Quadavan.CaseStateApi.OrderHistory
{
    public static class CaseStateOrderHistoryQueryParameterFactory
    {
        public static readonly string QueryParamSortBy = "sort_by";
        public static readonly string QueryParamSortDirection = "sort_direction";
        public static readonly string QueryParamPageSize = "page_size";
        public static readonly string QueryParamPageNumber = "page_number";
        public static readonly string QueryParamNumberOfSigmas = "number_of_sigmas";
        private static readonly int DefaultPageSize = 1;
        private static readonly int DefaultPageNumber = 1;
        private static readonly short DefaultNumberOfSigmas = 3;

        /// <summary>
        /// Maps sort_by, lowercased and trimmed, to a column name: "status" gives OrderStatus,
        /// "source" gives SourceSystem, and "datetime", any other text or a missing key gives
        /// OrderStatusDateTime_UTC. For example, " Status " becomes "status" and returns
        /// OrderStatus.
        /// </summary>
        public static string GetOrderbyColumnName(HttpRequest req)
        {

            // An absent key converts to null and takes the default. If the key is repeated,
            // ToString joins the values with commas, which matches no case and also lands on the
            // default.
            if (!String.IsNullOrEmpty(req.Query[QueryParamSortBy]))
            {
                String sortByStr = req.Query[QueryParamSortBy].ToString().ToLower().Trim();
                switch (sortByStr)
                {
                    case "datetime":
                        {
                            
                           return "OrderStatusDateTime_UTC";
                        }
                    case "status":
                        {
                           return "OrderStatus";
                        }
                    case "source":
                        {
                            return "SourceSystem";
                        }
                    default:
                        {
                            return "OrderStatusDateTime_UTC";

                        }
                }

            }
            else
            {
                return "OrderStatusDateTime_UTC";
            }
        }

        /// <summary>
        /// Returns false only for "a" or "A" after trimming. "D", any other text and a missing key
        /// all give true, so descending is the default.
        /// </summary>
        internal static bool GetSortDirectionDesc(HttpRequest req)
        {
            if (!String.IsNullOrEmpty(req.Query[QueryParamSortDirection]))
            {
                String sortDirectionStr = req.Query[QueryParamSortDirection].ToString().Trim();
                if ("A".Equals(sortDirectionStr, StringComparison.OrdinalIgnoreCase))
                    return false;
                if ("D".Equals(sortDirectionStr, StringComparison.OrdinalIgnoreCase))
                    return true;
                return true;
            }
            else
            {
                return true;
            }

        }
        /// <summary>
        /// Parses page_size with int.Parse. Text such as "abc", repeated keys joined as "1,2" and
        /// values beyond int range all throw, are caught and give 1. Zero and negative numbers
        /// parse and are returned unchanged.
        /// </summary>
        public static int GetPageSize(HttpRequest req)
        {
            if(!String.IsNullOrEmpty(req.Query[QueryParamPageSize]))
            {

                    try
                    {
                        return int.Parse(req.Query[QueryParamPageSize]);
                    }
                    catch (Exception) 
                    { 
                        return DefaultPageSize;
                    }
            }
            else
            {
                return DefaultPageSize;
            }

        }

        /// <summary>
        /// Follows the same pattern as the page size for page_number, and falls back to 1.
        /// </summary>
        public static int GetPageNumber(HttpRequest req)
        {
            if (!String.IsNullOrEmpty(req.Query[QueryParamPageNumber]))
            {
                try
                {
                    return int.Parse(req.Query[QueryParamPageNumber]);
                }
                catch (Exception ) { 
                    return DefaultPageNumber;
                }
            }
            else
            {
                return DefaultPageNumber;
            }

        }

        /// <summary>
        /// Uses short.Parse, so a value such as 40000 overflows short and falls back to 3.
        /// </summary>
        internal static short GetNumberOfSigmas(HttpRequest req)
        {
            if (!String.IsNullOrEmpty(req.Query[QueryParamNumberOfSigmas]))
            {
                try
                {
                    return short.Parse(req.Query[QueryParamNumberOfSigmas]);
                }
                catch (Exception ) { 
                    return DefaultNumberOfSigmas;
                }
            }
            else
            {
                return DefaultNumberOfSigmas;
            }
        }


    }
}
