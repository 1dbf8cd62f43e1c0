/*
 * Holds one statistic row with its operation, source system, sequence number and a double
 * deviation value, and formats it as one text line.
 */
namespace Quadavan.CaseStateApi.Model
{
    public sealed class OrderStatusStatistics
    {
        public string SKCaseStateStatistic { get; set; }
        public string OperationName { get; set; }
        public string OperationType { get; set; }
        public double Deviation2 { get; set; }
        public string SourceSystem { get; set; }
        public int SequenceNumber { get; set; }

        /// <summary>
        /// The text leaves out Deviation2.
        /// </summary>
        public override string ToString()
        {
            return $"SKCaseStateStatistic {SKCaseStateStatistic} OperationName {OperationName} SourceSystem {SourceSystem} OperationType {OperationType} SequenceNumber {SequenceNumber}";
        }
    }
}
