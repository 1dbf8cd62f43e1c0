/*
 * Maps the single row read from dbo.CaseStateShipmentsEstimatesAPI, where either estimate date may
 * be null.
 */
using System;

namespace Quadavan.CaseStateApi.Model
{
    public sealed class CaseStateShipmentsEstimatesAPI
    {
        public long SAPOrdernumber { get; set; }
        public DateTime? EstimatedCCAADate_UTC { get; set; }
        public DateTime? EstimatedShipmentDate_UTC { get; set; }
        
    }
}
