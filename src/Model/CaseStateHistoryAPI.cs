/*
 * Maps one row of the dbo.CaseStateHistoryAPI view, and Dapper fills each property from the column
 * of the same name. RecordLevel tells whether the row is doctor-facing (1), aggregate (2) or
 * detail (3), which decides which fields the status handler reads from it.
 */
using System;

namespace Quadavan.CaseStateApi.Model
{
    public class CaseStateHistoryAPI
    {
        public long SAPOrderNumber { get; set;} 
        public string ClinID {get; set;}
        /// <summary>
        /// Read as an int, and the search function reports the order as validated only when this is
        /// 1.
        /// </summary>
        public int Validated { get; set; }
        public string DetailStatus { get; set; }
        public string DetailStatusBusinessTranslation { get; set; }
        public string AggregateStatus { get; set; }
        public string DoctorStatus { get; set; }
        public DateTime? StartTime_UTC { get; set; }
        public DateTime? EndTime_UTC { get; set; }
        public int SequenceNumber { get; set; }
        public int NumberofTimesInOperation { get; set; }
        public int StatusIndicatorOfTimeSpentInCurrentStep { get; set; }
        public int StatusIndicatorOfTimespentInPreviousQueue { get; set; }
        public int RecordLevel { get; set; }
        public string SourceSystem { get; set; }
        /// <summary>
        /// The status handler copies this as the treatment expiration date only for the doctor
        /// status "Order Complete".
        /// </summary>
        public DateTime? EECDDate { get; set; }

        /// <summary>
        /// Appended to the data-error messages thrown by the database validator and the status
        /// handler, so a failing row can be identified in the logs.
        /// </summary>
        public override string ToString()
        {
            return "SAPOrdernumber " + SAPOrderNumber+ " DoctorStatus " + DoctorStatus + " AggregateStatus " +  AggregateStatus  +  " DetailStatus " + DetailStatus + " SourceSystem " 
                    + SourceSystem + " StartTime_UTC " + StartTime_UTC + " EndTime_UTC " + EndTime_UTC + " SequemceNumber " + SequenceNumber
                    +" StatusIndicatorOfTimeSpentInCurrentStep "+StatusIndicatorOfTimeSpentInCurrentStep
                    + " StatusIndicatorOfTimespentInPreviousQueue "+StatusIndicatorOfTimespentInPreviousQueue +" RecordLevel "+ RecordLevel;

        }
    }
}
