using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Zalvario.Rps.Reporting.Pelletor.ReportData
{
    /// <summary>
    /// Container that holds all information relevant to Outstanding Checks report.
    /// </summary>
    internal class OutstandingCheckData
    {
        /// <summary>
        /// Holds the value of Database.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Holds the value of Company Name.
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Holds the value of Check Number.
        /// </summary>
        public string CheckNumber { get; set; }

        /// <summary>
        /// Holds the value of Issue Date.
        /// </summary>
        public DateTime IssueDate { get; set; }

        /// <summary>
        /// Holds the value of Check Amount.
        /// </summary>
        public decimal CheckAmount { get; set; }

        /// <summary>
        /// Holds the value of Location Id.
        /// </summary>
        public string LocationId { get; set; }

        /// <summary>
        /// Holds the value of Payment Account Name.
        /// </summary>
        public string PaymentAccountName { get; set; }

        /// <summary>
        /// Holds the value of Reference Number.
        /// </summary>
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Holds the value of Vendor Name.
        /// </summary>
        public string VendorName { get; set; }
        /// <summary>
        /// Holds the value of Vendor Number.
        /// </summary>
        public string VendorNumber { get; set; }

        public OutstandingCheckData()
        {

        }
        /// <summary>
        /// Takes in raw Json Object and collects this reports key data from it.
        /// </summary>
        /// <param name="json">Json Object</param>
        public OutstandingCheckData(JToken json)
        {
            // A missing key leaves the string property null; ?. skips Value<T> when the key is
            // absent.
            Database = json["Database"]?.Value<string>();
            CompanyName = json["CompanyName"]?.Value<string>();
            CheckNumber = json["CheckNumber"]?.Value<string>();
            // An absent IssueDate falls back to default(DateTime), which is DateTime.MinValue.
            IssueDate = json["IssueDate"]?.Value<DateTime>() ?? new DateTime();
            // The source key is "Amount", not "CheckAmount". An absent amount becomes 0.
            CheckAmount = json["Amount"]?.Value<decimal>() ?? 0M;
            // The source key is spelled "LocationID", with a capital D.
            LocationId = json["LocationID"]?.Value<string>();
            PaymentAccountName = json["PaymentAccountName"]?.Value<string>();
            ReferenceNumber = json["ReferenceNumber"]?.Value<string>();
            VendorName = json["VendorName"]?.Value<string>();
            VendorNumber = json["VendorNumber"]?.Value<string>();
        }
        
        /// <summary>
        /// Returns a list of outstanding checks.
        /// </summary>
        /// <param name="json">Json string</param>
        /// <returns>List of <see cref="OutstandingCheckData"/></returns>
        public static IEnumerable<OutstandingCheckData> GetOutstandingChecks(JToken json)
        {
            // SelectToken returns null when "OutstandingChecks" is absent, so neither branch
            // matches and the sequence is empty.
            var checks = json.SelectToken("$.OutstandingChecks");
            // A lone object under the key is treated as a single check rather than skipped.
            if(checks is JArray array)
                foreach (var token in array)
                {
                    // Rows are built lazily, only as the caller enumerates.
                    yield return new OutstandingCheckData(token);
                }
            else if(checks is JObject obj)
            {
                yield return new OutstandingCheckData(obj);
            }
        }
    }
}
