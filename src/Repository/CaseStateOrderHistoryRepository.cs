/*
 * Reads order history and estimate rows from SQL Server through Dapper, opening a new connection
 * for each call. Both methods take the connection string and command timeout from
 * CaseStateApiUtils and run the fixed query from the query factory with the order number bound as
 * @SapOrderNumber. Any failure is wrapped in CaseStateApiException with the original as the inner
 * exception. One lazily created instance is shared through Instance.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Quadavan.CaseStateApi.Exceptions;
using Quadavan.CaseStateApi.Utils;
using Quadavan.CaseStateApi.OrderHistory;
using Dapper;
using Quadavan.CaseStateApi.Model;

namespace Quadavan.CaseStateApi.Repository
{
    /// <summary>
    /// A generic repository to get the caseHistory entries of a customer
    /// </summary>
    internal class CaseStateOrderHistoryRepository
    {

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several
        /// invocations ask for it at the same time.
        /// </summary>
        private static readonly Lazy<CaseStateOrderHistoryRepository> Lazy =
            new Lazy<CaseStateOrderHistoryRepository>(() => new CaseStateOrderHistoryRepository());

        public static CaseStateOrderHistoryRepository Instance => Lazy.Value;

        /// <summary>
        /// Only SapOrderNumber is read from the request, and it is passed as the string the caller
        /// gave, so the paging and sort fields have no effect here.
        /// </summary>
        public async Task<IEnumerable<CaseStateHistoryAPI>> GetOrderHistoryAsync(CaseStateOrderHistoryRequest req)
        {
            string connectionString = CaseStateApiUtils.GetSqlDbConnectionString();

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                try
                {
                    await connection.OpenAsync();
                    // Dapper buffers all rows by default and returns a list, so the caller's cast
                    // to IList works after the connection has closed.
                    return await connection.QueryAsync<CaseStateHistoryAPI>(CaseStateOrderHistoryQueryFactory.GenerateHistoryListSqlQuery(), new { SapOrderNumber = req.SapOrderNumber }, transaction: null, commandTimeout: CaseStateApiUtils.GetSqlDbConnectionTimeout());

                }
                catch(Exception e)
                {
                    // Wrapping covers open failures and timeouts as well as query errors, so
                    // callers see a single exception type.
                    throw new CaseStateApiException("Error in CaseStateOrderHistoryRepository:",e);
                }
            }

        }
        /// <summary>
        /// Takes the order number as a long, while the history query receives the route string.
        /// </summary>
        public async Task<IEnumerable<CaseStateShipmentsEstimatesAPI>> GetEstimateAsync(long sapOrderNumber)
        {
            string connectionString = CaseStateApiUtils.GetSqlDbConnectionString();

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                try
                {
                    await connection.OpenAsync();
                    return await connection.QueryAsync<CaseStateShipmentsEstimatesAPI>(CaseStateOrderHistoryQueryFactory.GenerateEstimateSqlQuery(), new { SapOrderNumber = sapOrderNumber }, transaction: null, commandTimeout: CaseStateApiUtils.GetSqlDbConnectionTimeout());

                }
                catch (Exception e)
                {
                    throw new CaseStateApiException("Error in CaseStateEstimateRepository:", e);
                }
            }

        }
    }
}
