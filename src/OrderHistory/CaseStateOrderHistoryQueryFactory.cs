/*
 * Supplies the two fixed SQL texts the repository runs. Each is filtered by the @SapOrderNumber
 * parameter, which Dapper binds from an anonymous object.
 */
namespace Quadavan.CaseStateApi.OrderHistory
{


    public static class CaseStateOrderHistoryQueryFactory
    {
        /// <summary>
        /// Ordering by RecordLevel then SequenceNumber puts all doctor-facing rows before aggregate
        /// rows and those before detail rows. The status handler relies on this order because it
        /// can only attach a row to a parent it has already seen.
        /// </summary>
        private static readonly string SearchCaseStateHistoryBySapOrderNumber = @"SELECT SAPOrderNumber
              ,ClinID
              ,Validated
              ,DetailStatus
              ,DetailStatusBusinessTranslation
              ,AggregateStatus
              ,DoctorStatus
              ,StartTime_UTC
              ,EndTime_UTC
              ,SequenceNumber
              ,NumberofTimesInOperation
              ,StatusIndicatorOfTimeSpentInCurrentStep
              ,StatusIndicatorOfTimespentInPreviousQueue
              ,RecordLevel
              ,SourceSystem
              ,EECDDate
               FROM dbo.CaseStateHistoryAPI
               WHERE SAPOrderNumber=@SapOrderNumber
               ORDER BY RecordLevel,SequenceNumber";
        /// <summary>
        /// The column names match the CaseStateShipmentsEstimatesAPI properties so Dapper can map
        /// them, and the search function uses the result only when exactly one row comes back.
        /// </summary>
        private static readonly string SearchCaseStateEstimateBySapOrderNumber = @"SELECT SAPOrdernumber
                      ,EstimatedCCAADate_UTC
                      ,EstimatedShipmentDate_UTC
                       FROM dbo.CaseStateShipmentsEstimatesAPI
                       WHERE SAPOrderNumber=@SapOrderNumber";
        public static string GenerateHistoryListSqlQuery()
        {
            return SearchCaseStateHistoryBySapOrderNumber;
        }
        public static string GenerateEstimateSqlQuery()
        {
            return SearchCaseStateEstimateBySapOrderNumber;
        }
    }

}
