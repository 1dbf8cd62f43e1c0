/*
 * Holds one aggregate-level status of an order, built from a level-2 history row, with the
 * detail-level entries for that status grouped under it in CaseStateHistoryList.
 */
using System;
using System.Collections.Generic;

namespace Quadavan.CaseStateApi.Model
{
    /// <summary>
    ///  This defines a catched AggregateStatus
    /// </summary>
    public class AggregateOrderStatus
    {
        public long SAPOrdernumber { get; set; }
        public int SequenceNumber { get; set; }
        public string AggregateStatus { get; set; }
        public int NumberofTimesInOperation { get; set; }
        public DateTime? StartTime_UTC { get; set; }
        public DateTime? EndTime_UTC { get; set; }
        public int StatusIndicatorOfTimeSpentInCurrentStep { get; set; }
        public int StatusIndicatorOfTimeSpentInPreviousQueue { get; set; }
        /// <summary>
        /// Stays null until the first level-3 row naming this aggregate status is processed, and
        /// the status handler creates the list at that point.
        /// </summary>
        public IList<CaseStateHistory> CaseStateHistoryList { get; set; }

    }
}
