/*
 * Holds a queue name, its source system, a statistic key and a QueueTime value.
 */
namespace Quadavan.CaseStateApi.Model
{
    public sealed class CaseStateHistoryQueue
    {
        public string SKCaseStateStatistic { get; set; }
        public string QueueName { get; set; }
        public string SourceSystem { get; set; }
        public double QueueTime { get; set; }
    }
}
