/*
 * Exercises, without a database, the handler that groups rows into a doctor, aggregate and detail
 * tree, the validator's rules for single rows and repeated statuses, and the estimator's choice
 * between shipment and approval dates. Rows come from one helper that fills every field a valid
 * row needs, so each test changes only what it checks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Quadavan.CaseStateApi.Exceptions;
using Quadavan.CaseStateApi.Model;
using Quadavan.CaseStateApi.OrderHistory;
using Xunit;

namespace Quadavan.CaseStateApi.Tests
{
    /// <summary>
    /// The data rules and the tree building that need no database.
    /// </summary>
    public class OrderHistoryRulesTests
    {
        /// <summary>
        /// Level 1 rows carry only a doctor status, level 2 rows add an aggregate status and level
        /// 3 rows add a detail. Every row shares order 42, validation and the same start and EECD
        /// dates.
        /// </summary>
        private static CaseStateHistoryAPI Row(int level, string doctor, string aggregate = null, string detail = null, int sequence = 1)
        {
            return new CaseStateHistoryAPI
            {
                SAPOrderNumber = 42, ClinID = "CLIN-1", Validated = 1, RecordLevel = level, SequenceNumber = sequence,
                DoctorStatus = doctor, AggregateStatus = aggregate, DetailStatus = detail,
                StartTime_UTC = new DateTime(2026, 1, 1), EECDDate = new DateTime(2027, 1, 1),
            };
        }

        [Fact]
        public void HandlerBuildsDoctorAggregateDetailTree()
        {
            // The last level-3 row names an aggregate that no level-2 row has, and the test
            // expects it to be dropped without an error.
            var tree = CaseStateStatusHandler.ProcessDoctorFacingStatusList(new List<CaseStateHistoryAPI>
            {
                Row(1, "Order Submitted"),
                Row(1, "Order Complete", sequence: 2),
                Row(2, "Order Submitted", "Received"),
                Row(2, "Order Complete", "Shipped", sequence: 2),
                Row(3, "Order Submitted", "Received", "Scan received"),
                Row(3, "Order Complete", "Shipped", "Label printed", 2),
                Row(3, "Order Complete", "Shipped", "Box shipped", 3),
                Row(3, "Order Complete", "Never seen", "Left out", 4),
            });

            Assert.Equal(2, tree.Count);
            // Every row has the same EECDDate, yet only the second doctor status, Order Complete,
            // is expected to carry it as TreatmentExpirationDate.
            Assert.Null(tree[0].TreatmentExpirationDate);
            Assert.Equal(new DateTime(2027, 1, 1), tree[1].TreatmentExpirationDate);
            Assert.Equal("Scan received", Assert.Single(Assert.Single(tree[0].AggregateOrderStatusList).CaseStateHistoryList).DetailStatus);
            AggregateOrderStatus shipped = Assert.Single(tree[1].AggregateOrderStatusList);
            Assert.Equal(new[] { "Label printed", "Box shipped" }, new[] { shipped.CaseStateHistoryList[0].DetailStatus, shipped.CaseStateHistoryList[1].DetailStatus });
        }

        [Theory]
        [InlineData(1, DatabaseDataValidator.DupDoctorStatusKeyErrorMessage)]
        [InlineData(2, DatabaseDataValidator.DupAgsStatusKeyErrorMessage)]
        public void HandlerRejectsRepeatedStatus(int level, string message)
        {
            var rows = new List<CaseStateHistoryAPI> { Row(1, "Order Submitted"), Row(2, "Order Submitted", "Received") };
            // Inserting at index level puts the repeat next to its original. For level 1 the list
            // becomes two Order Submitted level-1 rows and then the level-2 row. For level 2 a
            // second Order Submitted/Received row follows the first. Either repeat must throw with
            // the matching message prefix.
            rows.Insert(level, Row(level, "Order Submitted", level == 2 ? "Received" : null, sequence: 2));
            var e = Assert.Throws<CaseStateApiException>(() => CaseStateStatusHandler.ProcessDoctorFacingStatusList(rows));
            Assert.StartsWith(message, e.Message);
        }

        [Theory]
        [InlineData("start time", DatabaseDataValidator.NoStartTimeErrorMessage)]
        [InlineData("sequence", DatabaseDataValidator.NoSequenceNumberErrorMessage)]
        [InlineData("level", DatabaseDataValidator.RecordLevelOutOfRangeErrorMessage)]
        [InlineData("aggregate", DatabaseDataValidator.NoAggregateStatusFoundErrorMessage)]
        [InlineData("doctor", DatabaseDataValidator.NoDoctorStatusFoundErrorMessage)]
        public void ValidatorRejectsRowBreakingARule(string broken, string message)
        {
            // The doctor case starts from a level-2 row with no doctor status, and the others from
            // a valid level-3 row with one field broken: a null start time, sequence 0, level 4 or
            // a null aggregate.
            CaseStateHistoryAPI row = broken == "doctor" ? Row(2, null, "Received") : Row(3, "Order Submitted", "Received", "Scan received");
            if (broken == "start time") row.StartTime_UTC = null;
            if (broken == "sequence") row.SequenceNumber = 0;
            if (broken == "level") row.RecordLevel = 4;
            if (broken == "aggregate") row.AggregateStatus = null;

            var e = Assert.Throws<CaseStateApiException>(() => DatabaseDataValidator.ValidateHistoryList(new List<CaseStateHistoryAPI> { Row(1, "Order Submitted"), row }));
            // The message must be the rule's text followed by the row's own string form, so the
            // offending row is named in the error.
            Assert.Equal(message + row, e.Message);
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public async Task EstimatorPrefersTheShipmentDate(bool hasApproval, bool hasShipment)
        {
            // The three cases show that the estimate holds at most one date. With a shipment date
            // it gives that date and no approval date. With an approval date only, it gives
            // 2026-02-01 as the approval date and no shipment date.
            DateTime? approval = hasApproval ? new DateTime(2026, 2, 1) : (DateTime?)null;
            DateTime? shipment = hasShipment ? new DateTime(2026, 2, 9) : (DateTime?)null;
            CaseStateEstimate estimate = await CaseStateOrderStatusEstimator.GetCaseStateEstimate(new CaseStateShipmentsEstimatesAPI
            {
                SAPOrdernumber = 42, EstimatedCCAADate_UTC = approval, EstimatedShipmentDate_UTC = shipment,
            });

            Assert.Equal(shipment, estimate.OrderShipmentTime_UTC);
            Assert.Equal(hasShipment ? null : approval, estimate.ClinCheckAwaitingApprovalTime_UTC);
        }
    }
}
