/*
 * Holds one detail-level status of an order, built from a level-3 history row and nested under its
 * aggregate status.
 */
using System;

namespace Quadavan.CaseStateApi.Model
{
    public sealed class CaseStateHistory
    {
        public string DetailStatus { get; set; }
        public long SAPOrdernumber { get; set; }
        public string SourceSystem { get; set; }
        public int SequenceNumber { get; set; }
        public DateTime? StartTime_UTC { get; set; }
        public DateTime? EndTime_UTC { get; set; }
        public string DetailStatusBusinessTranslation { get; set; }

        /// <summary>
        /// Gives a readable line for logs and error text. A null time shows as empty text, and the
        /// translation and sequence number are left out.
        /// </summary>
        public override string ToString()
        {
            return "SAPOrdernumber " + SAPOrdernumber + " DetailStatus " + DetailStatus + " SourceSystem " 
                    + SourceSystem + " StartTime_UTC " + StartTime_UTC + " EndTime_UTC " + EndTime_UTC;

        }
    }
}
