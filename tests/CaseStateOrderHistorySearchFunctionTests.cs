using System;
using System.IO;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Quadavan.CaseStateApi.Model;
using Quadavan.CaseStateApi.OrderHistory;
using SqlServerStandIn;
using Xunit;

namespace Quadavan.CaseStateApi.Tests
{
    /// <summary>
    /// Runs the function as the host joins it, against the SQL Server stand-in started here with
    /// the shipped schema, tests/Data/CaseStateData.sql and the settings of local.settings.json.
    /// </summary>
    public class CaseStateOrderHistorySearchFunctionTests
    {
        /// <summary>
        /// Lazy runs the start-up once per test process, even when tests run in parallel, and port
        /// 0 lets the listener take any free port.
        /// </summary>
        private static readonly Lazy<int> StandInPort = new Lazy<int>(() =>
        {
            int port = new StandInServer(new[] { "CaseStateViews.sql", Path.Combine("Data", "CaseStateData.sql") }).Start(0);
            var values = (JObject)JObject.Parse(File.ReadAllText("local.settings.json"))["Values"];
            Environment.SetEnvironmentVariable("SqlDbConnectionString", ((string)values["SqlDbConnectionString"]).Replace(",1433;", "," + port + ";"));
            Environment.SetEnvironmentVariable("SqlDbConnectionTimeout", (string)values["SqlDbConnectionTimeout"]);
            return port;
        });

        private static async Task<IActionResult> Search(string sapOrderNumber, HttpContext httpContext)
        {
            _ = StandInPort.Value;
            var context = new Microsoft.Azure.WebJobs.ExecutionContext { InvocationId = Guid.NewGuid() };
            return await CaseStateOrderHistorySearchFunction.Run(httpContext.Request, sapOrderNumber, NullLogger.Instance, context);
        }

        private static HttpContext WithClientId()
        {
            var httpContext = new DefaultHttpContext();
            // The common validator answers 400 without this header, and the success test checks
            // that the same value is sent back on the response.
            httpContext.Request.Headers["X-Client-ID"] = "test-client";
            return httpContext;
        }

        [Fact]
        public async Task OrderWithHistoryAnswersTheTreeAndTheEstimate()
        {
            HttpContext httpContext = WithClientId();
            var summary = Assert.IsType<CaseStateHistorySummary>(Assert.IsType<OkObjectResult>(await Search("1001", httpContext)).Value);

            Assert.Equal("test-client", httpContext.Response.Headers["X-Client-ID"]);
            Assert.Equal(1001, summary.SAPOrdernumber);
            Assert.Equal("CLIN-7", summary.ClinID);
            Assert.True(summary.Validated);
            Assert.Equal(new[] { "Order Submitted", "Order Complete" }, new[] { summary.DoctorFacingOrderStatusList[0].DoctorFacingStatus, summary.DoctorFacingOrderStatusList[1].DoctorFacingStatus });
            AggregateOrderStatus shipped = Assert.Single(summary.DoctorFacingOrderStatusList[1].AggregateOrderStatusList);
            Assert.Equal("Shipped", shipped.AggregateStatus);
            Assert.Equal(new[] { "Label printed", "Box shipped" }, new[] { shipped.CaseStateHistoryList[0].DetailStatus, shipped.CaseStateHistoryList[1].DetailStatus });
            Assert.Equal(new DateTime(2026, 3, 5, 11, 0, 0), shipped.CaseStateHistoryList[1].StartTime_UTC);
            // The last detail of a status has no end time, while the estimate carries the shipment
            // time from the estimate rows.
            Assert.Null(shipped.CaseStateHistoryList[1].EndTime_UTC);
            Assert.Equal(new DateTime(2026, 3, 6, 15, 30, 0), summary.DoctorFacingOrderStatusEstimate.OrderShipmentTime_UTC);
        }

        [Fact]
        public async Task OrderWithoutHistoryAnswersNotFound()
        {
            // A 404 still carries a summary, holding the requested order number and no status
            // list.
            var summary = Assert.IsType<CaseStateHistorySummary>(Assert.IsType<NotFoundObjectResult>(await Search("9999", WithClientId())).Value);
            Assert.Equal(9999, summary.SAPOrdernumber);
            Assert.Null(summary.DoctorFacingOrderStatusList);
        }

        [Fact]
        public async Task RowBreakingADataRuleAnswersServerError()
        {
            // Order 1002's test data breaks a data rule, and the function answers with a 500
            // ExceptionResult that leaves the error detail out.
            var result = Assert.IsType<ExceptionResult>(await Search("1002", WithClientId()));
            Assert.Equal(500, result.StatusCode);
            Assert.False(result.IncludeErrorDetail);
        }

        [Fact]
        public async Task TwoEstimateRowsLeaveTheEstimateOut()
        {
            // With two estimate rows the search still answers 200 and the status tree, but no
            // estimate.
            var summary = Assert.IsType<CaseStateHistorySummary>(Assert.IsType<OkObjectResult>(await Search("1003", WithClientId())).Value);
            Assert.Single(summary.DoctorFacingOrderStatusList);
            Assert.Null(summary.DoctorFacingOrderStatusEstimate);
        }

        /// <summary>
        /// The first case has the header but a non-numeric order number, and the second has a valid
        /// number but no header. The message comes back as the plain string body.
        /// </summary>
        [Theory]
        [InlineData("12ab", "test-client", "Invalid input: SapOrderNumber must be a number")]
        [InlineData("1001", null, "Invalid input: missing X-Client-ID header")]
        public async Task BadRequestAnswersBadRequest(string sapOrderNumber, string clientId, string message)
        {
            var httpContext = new DefaultHttpContext();
            if (clientId != null)
                httpContext.Request.Headers["X-Client-ID"] = clientId;
            var result = Assert.IsType<BadRequestObjectResult>(await Search(sapOrderNumber, httpContext));
            Assert.Equal(message, result.Value);
        }
    }
}
