/*
 * Checks how the query-string reader turns sort_by, page_size and page_number into the order
 * column and paging values, using bare DefaultHttpContext requests that carry only a query string.
 */
using Microsoft.AspNetCore.Http;
using Quadavan.CaseStateApi.OrderHistory;
using Xunit;

namespace Quadavan.CaseStateApi.Tests
{
    public class CaseStateOrderHistoryQueryParameterFactoryTests
    {
        private static HttpRequest Request(string queryString)
        {
            var httpContext = new DefaultHttpContext();
            httpContext.Request.QueryString = new QueryString(queryString);
            return httpContext.Request;
        }

        /// <summary>
        /// The names are matched without regard to case or surrounding spaces (" Status " gives
        /// OrderStatus), and an unknown name such as priority, or no sort_by at all, falls back to
        /// OrderStatusDateTime_UTC.
        /// </summary>
        [Theory]
        [InlineData("?sort_by=DateTime", "OrderStatusDateTime_UTC")]
        [InlineData("?sort_by=%20Status%20", "OrderStatus")]
        [InlineData("?sort_by=source", "SourceSystem")]
        [InlineData("?sort_by=priority", "OrderStatusDateTime_UTC")]
        [InlineData("", "OrderStatusDateTime_UTC")]
        public void SortByMapsToColumnName(string queryString, string column)
        {
            Assert.Equal(column, CaseStateOrderHistoryQueryParameterFactory.GetOrderbyColumnName(Request(queryString)));
        }

        /// <summary>
        /// A negative page number passes through unchanged (-2), while text and a number beyond int
        /// range both fall back to 1, as does a missing parameter.
        /// </summary>
        [Theory]
        [InlineData("?page_size=25&page_number=-2", 25, -2)]
        [InlineData("?page_size=abc&page_number=99999999999", 1, 1)]
        [InlineData("", 1, 1)]
        public void PageSizeAndNumberFallBackToOne(string queryString, int pageSize, int pageNumber)
        {
            HttpRequest request = Request(queryString);
            Assert.Equal(pageSize, CaseStateOrderHistoryQueryParameterFactory.GetPageSize(request));
            Assert.Equal(pageNumber, CaseStateOrderHistoryQueryParameterFactory.GetPageNumber(request));
        }
    }
}
