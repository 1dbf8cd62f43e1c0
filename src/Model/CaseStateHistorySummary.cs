/*
 * Forms the response body of the order history search: order number, ClinID, invocation id,
 * validated flag, the doctor-facing status tree and an optional estimate.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quadavan.CaseStateApi.Model
{
    public class CaseStateHistorySummary
    {
        public long SAPOrdernumber { get; set; }
        public string ClinID { get; set; }
        [JsonProperty]
        public string InvocationId { get; set; }
        public bool Validated { get; set; }
        /// <summary>
        /// Null when the order has no history rows, so a 404 body leaves the list out.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public IList<DoctorFacingOrderStatus> DoctorFacingOrderStatusList { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public CaseStateEstimate DoctorFacingOrderStatusEstimate { get; set; }

        
        /// <summary>
        /// The search function leaves these at their defaults, so its responses report StartTime
        /// and Ascending.
        /// </summary>
        public String SortBy { get; set; } = "StartTime";
        public string SortDirection { get; set; } = "Ascending";
    }
}
