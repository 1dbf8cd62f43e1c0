/*
 * Checks every history row before grouping and throws CaseStateApiException at the first row that
 * breaks a rule, with the row's ToString appended to the message. The constants hold the message
 * texts, and several of them match the texts the status handler uses for its own data errors.
 */
using System.Collections.Generic;
using Quadavan.CaseStateApi.Exceptions;
using Quadavan.CaseStateApi.Model;

namespace Quadavan.CaseStateApi.OrderHistory
{
    public static class DatabaseDataValidator
    {
        public const string NoSequenceNumberErrorMessage = "Data Error: CaseStateHistory view has no sequenceNumber ";
        public const string NoStartTimeErrorMessage = "Data Error: CaseStateHistory view has no StartTime_UTC ";
        public const string NoRecordLevelErrorMessage = "Data Error: CaseStateHistory view has no record level ";
        public const string RecordLevelOutOfRangeErrorMessage = "Data Error: CaseStateHistory view has wrong record level ";
        public const string DupAgsStatusKeyErrorMessage = "Data Error: found duplicate aggregate status in CaseStateHistory view ";
        public const string NoAggregateStatusFoundErrorMessage = "Data Error: No aggregate status cooresponding to the detail status ";
        public const string NoDoctorStatusFoundErrorMessage = "Data Error: No doctor status cooresponding to the aggregate status ";
        public const string DupDoctorStatusKeyErrorMessage = "Data Error: found duplicate doctor status in CaseStateHistory view ";

        /// <summary>
        /// A row needs a start time, a SequenceNumber of at least 1 and a RecordLevel from 1 to 3.
        /// A level-3 row also needs an AggregateStatus, and a level-2 row needs a DoctorStatus. For
        /// example, a row at level 4 fails the range check and the whole request ends in a 500. An
        /// empty list passes.
        /// </summary>
        public static void ValidateHistoryList(IList<CaseStateHistoryAPI> results)
        {

            foreach (var history in results)
            {
                // The checks run in this order, so a row missing both a start time and a sequence
                // number reports the missing start time.
                if (!history.StartTime_UTC.HasValue)
                    throw new CaseStateApiException(NoStartTimeErrorMessage + history?.ToString());
                if (history.SequenceNumber < 1)
                    throw new CaseStateApiException(NoSequenceNumberErrorMessage + history?.ToString());
                if (history.RecordLevel < 1 || history.RecordLevel > 3)
                    throw new CaseStateApiException(RecordLevelOutOfRangeErrorMessage + history?.ToString());
                if (history.RecordLevel == 3 && history.AggregateStatus == null)
                    throw new CaseStateApiException(NoAggregateStatusFoundErrorMessage + history?.ToString());
                if (history.RecordLevel == 2 && history.DoctorStatus == null)
                    throw new CaseStateApiException(NoDoctorStatusFoundErrorMessage + history?.ToString());
            }

        }
    }
}
