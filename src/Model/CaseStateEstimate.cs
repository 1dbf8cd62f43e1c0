/*
 * Carries the estimate sent to the caller. The estimator sets at most one of the two times, and a
 * null time is left out of the JSON.
 */
using System;
using Newtonsoft.Json;

namespace Quadavan.CaseStateApi.Model
{

    public sealed class CaseStateEstimate
    {
        public long SAPOrdernumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? ClinCheckAwaitingApprovalTime_UTC { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? OrderShipmentTime_UTC { get; set; }
    }
    
}
