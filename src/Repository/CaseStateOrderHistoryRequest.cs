/*
 * Carries the search parameters to the repository. Its defaults give a page size of 1 and three
 * sigmas, and the repository reads only SapOrderNumber.
 */
namespace Quadavan.CaseStateApi.Repository
{
    public class CaseStateOrderHistoryRequest
    {
        public int PageNumber { get; set; }
        public int PageSize { get; set; } = 1;
        public int NumberOfSigmas { get; set; } = 3;
        public bool SortDirectionDesc { get; set; }
        public string SortBy { get; set; }
        public string SapOrderNumber { get; set; }
    }
}
