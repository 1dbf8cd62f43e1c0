/*
 * Serves GET v3/casestate/orderhistories/{SapOrderNumber}. It validates the input, loads history
 * rows through the repository singleton, checks them with DatabaseDataValidator and groups them
 * into a doctor-facing status tree with CaseStateStatusHandler. When exactly one estimate row
 * exists, it also adds an estimate. It answers 400 for invalid input, 404 when the order has no
 * rows, 200 with the summary otherwise, and 500 for any exception inside the try block.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Quadavan.CaseStateApi.Model;
using Quadavan.CaseStateApi.Exceptions;
using Quadavan.CaseStateApi.Repository;
using Quadavan.CaseStateApi.Validator;
using System.Web.Http;

namespace Quadavan.CaseStateApi.OrderHistory
{
    /// <summary>
    ///  API  for Search Order History
    /// </summary>
    public static class CaseStateOrderHistorySearchFunction
    {

        /// <summary>
        /// Calls need a function-level key, and the route segment is bound to the sapOrderNumber
        /// parameter.
        /// </summary>
        [FunctionName("CaseStateOrderHistorySearchApi")]
        public static async Task<IActionResult> Run(
            [HttpTrigger(AuthorizationLevel.Function, "get", Route = "v3/casestate/orderhistories/{SapOrderNumber}")] HttpRequest req, string sapOrderNumber,
            ILogger log, ExecutionContext context)
        {
            // The order number is checked first, so an empty or non-numeric value gets a 400
            // before any header check or database call.
            string errString = CaseStateOrderHistorySearchValidator.ValidateData(sapOrderNumber);
            if (!String.IsNullOrEmpty(errString))
                return new BadRequestObjectResult(errString);

            // Any non-empty error text from the common request check also becomes a 400 body.
            errString = CaseStateCommonValidator.ValidateData(req);
            if (!String.IsNullOrEmpty(errString))
                return new BadRequestObjectResult(errString);

            // A missing header reads as null, which then appears in the log line and is echoed in
            // the response header.
            string xclientId = req.Headers["X-Client-ID"];

            String invocationId = context.InvocationId.ToString();

            log.LogInformation("C# HTTP trigger function processed an order history search request with SapOrderNumber: " + sapOrderNumber + ",X-Client-ID=" + xclientId + " invocationID=" + invocationId);
            CaseStateOrderHistoryRequest orderHistoryRequest = new CaseStateOrderHistoryRequest();

            orderHistoryRequest.SapOrderNumber = sapOrderNumber;

            try
            {
                var repo = CaseStateOrderHistoryRepository.Instance;
                IList<CaseStateHistoryAPI> rawhistoryList = (IList<CaseStateHistoryAPI>)await repo.GetOrderHistoryAsync(orderHistoryRequest);

                CaseStateHistorySummary summary = new CaseStateHistorySummary();
                // The validator has already confirmed that this text parses as a long.
                summary.SAPOrdernumber = Convert.ToInt64(sapOrderNumber);
                summary.InvocationId = invocationId;

                // Added before the row count is checked, so both the 200 and the 404 responses
                // carry the caller's X-Client-ID.
                req.HttpContext.Response.Headers.Add("X-Client-ID", xclientId);

                
                if (rawhistoryList.Count > 0)

                {
                   
                    // Must run before grouping. It throws on a row that lacks a start time, a
                    // sequence number of at least 1, a level from 1 to 3, or the parent status its
                    // level needs, and that exception ends in a 500.
                    DatabaseDataValidator.ValidateHistoryList(rawhistoryList);
                    summary.DoctorFacingOrderStatusList = CaseStateStatusHandler.ProcessDoctorFacingStatusList(rawhistoryList);

                    // Index 0 is the doctor-facing status with the lowest sequence number, because
                    // the query orders rows by RecordLevel and then SequenceNumber.
                    summary.ClinID = summary.DoctorFacingOrderStatusList[0].ClinID;
                    // Only the value 1 counts as validated, and any other int gives false.
                    summary.Validated = summary.DoctorFacingOrderStatusList[0].Validated == 1;
                    // The estimate is looked up only when history rows exist.
                    IList<CaseStateShipmentsEstimatesAPI> rawEstimateList = (IList<CaseStateShipmentsEstimatesAPI>)await repo.GetEstimateAsync(long.Parse(sapOrderNumber));
                    // Zero rows or several rows leave the estimate null, so it is omitted from the
                    // JSON.
                    if (rawEstimateList.Count == 1)
                    {    
                        // Reading .Result does not wait, because GetCaseStateEstimate contains no
                        // await and returns an already completed task.
                        summary.DoctorFacingOrderStatusEstimate = CaseStateOrderStatusEstimator.GetCaseStateEstimate(rawEstimateList[0]).Result;
                    }
                    log.LogInformation("CaseStateOrderHistorySearchApi Response:" + JsonConvert.SerializeObject(summary));
                    return new OkObjectResult(summary);

                }
               

                log.LogInformation("CaseStateOrderHistorySearchApi Response:" + JsonConvert.SerializeObject(summary));
                // Reached when the order has no rows. The 404 body carries only the order number,
                // the invocation id, a null ClinID and Validated false.
                return new NotFoundObjectResult(summary);
                
            }
            catch (Exception e)
            {
                // Every exception here, including the data errors thrown by validation and
                // grouping, becomes a 500. Its details go to the log, not to the caller.
                log.LogError(e, "CaseStateOrderHistorySearchApi failed, invocationID=" + invocationId);
                return new ExceptionResult(e,false)
                {
                    StatusCode = 500,
                };
            }

        }

    }

}
