/*
 * Turns the raw estimate row into the response estimate and keeps only one date: the shipment
 * estimate when present, otherwise the ClinCheck approval estimate. The public method is async
 * only in its signature and returns a completed task. A private helper scans history rows for two
 * doctor statuses into a HistorySummary struct.
 */
using System;
using System.Collections.Generic;
using Quadavan.CaseStateApi.Exceptions;
using Quadavan.CaseStateApi.Model;
using System.Threading.Tasks;

namespace Quadavan.CaseStateApi.OrderHistory
{
    public static class CaseStateOrderStatusEstimator
    {
        private const string OrderSubmittedStatus = "Order Submitted";
        private const string CcaStatus = "ClinCheck Accepted";
        public static async Task<CaseStateEstimate> GetCaseStateEstimate(CaseStateShipmentsEstimatesAPI rawEstimate)
        {
            CaseStateEstimate estimate = new CaseStateEstimate();
            estimate.SAPOrdernumber = rawEstimate.SAPOrdernumber;
            // If both dates are set, only OrderShipmentTime_UTC is filled. If both are null, both
            // stay null and the JSON carries only the order number.
            if (rawEstimate.EstimatedShipmentDate_UTC.HasValue)
            {
                estimate.OrderShipmentTime_UTC = rawEstimate.EstimatedShipmentDate_UTC;
            }
            else if(rawEstimate.EstimatedCCAADate_UTC.HasValue)
            {
                estimate.ClinCheckAwaitingApprovalTime_UTC = rawEstimate.EstimatedCCAADate_UTC;
            }
            return estimate;
        }
        
        /// <summary>
        /// Only rows whose aggregate and detail status are both null are considered, and matching
        /// uses case-sensitive ordinal equality. When a status appears more than once, the last
        /// matching row in list order sets the date.
        /// </summary>
        private static HistorySummary GetHistorySummary(IList<CaseStateHistoryAPI> rawhistoryList)
        {
            HistorySummary summary = new HistorySummary();
            foreach (var history in rawhistoryList)
            {

                if (CcaStatus.Equals(history.DoctorStatus) && history.AggregateStatus == null && history.DetailStatus == null)
                {
                    // Once any matching row is seen, the flag stays true for the rest of the scan.
                    summary.PostCcaFlag = true;
                    summary.CcaDate = history.StartTime_UTC;
                }
                if (OrderSubmittedStatus.Equals(history.DoctorStatus) && history.AggregateStatus == null && history.DetailStatus == null)
                {
                    summary.OrderSubmittedDate = history.StartTime_UTC;
                }
                
            }

            return summary;
        }

    }
    /// <summary>
    /// Because this is a struct, a new summary starts with false and null values and is returned as
    /// a copy.
    /// </summary>
    struct HistorySummary
    {
        public bool PostCcaFlag { get; set; }
        public DateTime? OrderSubmittedDate {get; set;}
        public DateTime? CcaDate { get; set; }
    }
}
