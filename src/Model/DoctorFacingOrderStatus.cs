/*
 * Carries one order's status, its time window, sequence number and nested aggregate statuses and
 * estimates, in a shape for Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quadavan.CaseStateApi.Model
{
    public class DoctorFacingOrderStatus
    {
        public Int64 SAPOrdernumber { get; set; }
        /// <summary>
        /// JsonIgnore keeps this value out of serialized output and unset by deserialization.
        /// </summary>
        [JsonIgnore]
        public string ClinID { get; set; }
        [JsonIgnore]
        public Int32 Validated { get; set; }
        public string DoctorFacingStatus { get; set; }
        public Int32 SequenceNumber { get; set; }
        public DateTime? StartTime_UTC { get; set; }
        public DateTime? EndTime_UTC { get; set; }
        /// <summary>
        /// Omitted from the JSON when null, while null StartTime_UTC and EndTime_UTC are written as
        /// null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? TreatmentExpirationDate { get; set; }
        public IList<AggregateOrderStatus> AggregateOrderStatusList { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public IList<CaseStateEstimate> AggregateOrderStatusEstimateList { get; set; }
    }
}
