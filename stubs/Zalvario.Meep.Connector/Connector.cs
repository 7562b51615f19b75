// Stand-in for the maker's Zalvario.Meep.Connector library (not to be had). The payment service behind it cannot be
// reached, so this plays its part: it answers from the service's records, kept as raw-data report files in the folder
// that the environment variable MEEP_REPORTS_FOLDER names.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Zalvario.Meep.Connector
{
    /// <summary>
    /// The entry point to the payment service.
    /// </summary>
    public static class Connector
    {
        /// <summary>
        /// The Dynamics GP system database.
        /// </summary>
        public static string SystemDatabase { get; set; }

        /// <summary>
        /// Pulls the reports from the payment service.
        /// </summary>
        public static ReportHandler ReportHandler { get; } = new ReportHandler();
    }

    /// <summary>
    /// Pulls each report for one company; each answers {"report": ...} or {"error": {"target": ...}}.
    /// </summary>
    public class ReportHandler
    {
        public Task<string> OutstandingChecksReportAsync(string connectionString, string company, DateTime fromDate, DateTime toDate, CancellationToken cancellationToken, int pollingRate)
        {
            return PullReportAsync("OutstandingChecksReport.json", "OutstandingChecks", company, fromDate, toDate, cancellationToken, pollingRate);
        }

        public Task<string> UnprocessedNvpMastercardTransactionsReportAsync(string connectionString, string company, DateTime fromDate, DateTime toDate, CancellationToken cancellationToken, int pollingRate)
        {
            return PullReportAsync("UnprocessedNvpMastercardTransactionsReport.json", "Payments", company, fromDate, toDate, cancellationToken, pollingRate);
        }

        public Task<string> VendorPaymentMethodAsync(string connectionString, string company, DateTime fromDate, DateTime toDate, CancellationToken cancellationToken, int pollingRate)
        {
            return PullReportAsync("VendorPaymentMethod.json", null, company, fromDate, toDate, cancellationToken, pollingRate);
        }

        private static async Task<string> PullReportAsync(string fileName, string rowsName, string company, DateTime fromDate, DateTime toDate, CancellationToken cancellationToken, int pollingRate)
        {
            await Task.Delay(pollingRate, cancellationToken);

            string path = Path.Combine(Environment.GetEnvironmentVariable("MEEP_REPORTS_FOLDER") ?? "", fileName);
            if (!File.Exists(path))
                return Error(path);
            JToken entry = JArray.Parse(File.ReadAllText(path)).FirstOrDefault(e => (string)e["Database"] == company);
            if (entry == null)
                return Error("company " + company);

            JToken report = entry["report"];
            if (rowsName != null && report[rowsName] != null)
            {
                report[rowsName] = new JArray((report[rowsName] as JArray ?? new JArray(report[rowsName]))
                    .Where(row => (DateTime)row["IssueDate"] >= fromDate && (DateTime)row["IssueDate"] <= toDate));
            }
            return new JObject { ["report"] = report }.ToString();
        }

        private static string Error(string target)
        {
            return new JObject { ["error"] = new JObject { ["target"] = target } }.ToString();
        }
    }
}
