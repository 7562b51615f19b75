using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Zalvario.Rps.Reporting.Pelletor.ReportData
{
    /// <summary>
    /// Container that holds all information relevant to Unprocessed Payments report.
    /// </summary>
    internal class UnprocessedPaymentData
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
        /// Holds the value of Issue Date.
        /// </summary>
        public DateTime IssueDate { get; set; }

        /// <summary>
        /// Holds the value of Payment Amount.
        /// </summary>
        public decimal PaymentAmount { get; set; }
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

        public UnprocessedPaymentData()
        {

        }
        /// <summary>
        /// Takes in raw Json Object and collects this reports key data from it.
        /// </summary>
        /// <param name="json">Json Object</param>
        public UnprocessedPaymentData(JToken json)
        {
            Database = json["Database"]?.Value<string>();
            CompanyName = json["CompanyName"]?.Value<string>();
            // An absent IssueDate falls back to default(DateTime), which is DateTime.MinValue.
            IssueDate = json["IssueDate"]?.Value<DateTime>() ?? new DateTime();
            // The source key is "PaymentAmount". An absent amount becomes 0.
            PaymentAmount = json["PaymentAmount"]?.Value<decimal>() ?? 0M;
            ReferenceNumber = json["ReferenceNumber"]?.Value<string>();
            VendorName = json["VendorName"]?.Value<string>();
            VendorNumber = json["VendorNumber"]?.Value<string>();
        }

        /// <summary>
        /// Returns a list of unprocessed payments.
        /// </summary>
        /// <param name="json">Json string</param>
        /// <returns>List of <see cref="UnprocessedPaymentData"/></returns>
        public static IEnumerable<UnprocessedPaymentData> GetUnprocessedPayments(JToken json)
        {
            // SelectToken returns null when "Payments" is absent, so neither branch matches and
            // the sequence is empty.
            var payments = json.SelectToken("$.Payments");
            // A lone object under the key is treated as a single payment rather than skipped.
            if(payments is JArray array)
                foreach (var token in array)
                {
                    yield return new UnprocessedPaymentData(token);
                }
            else if(payments is JObject obj)
            {
                yield return new UnprocessedPaymentData(obj);
            }
        }
        
    }
}
