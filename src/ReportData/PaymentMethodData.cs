using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Zalvario.Rps.Reporting.Pelletor.ReportData
{
    /// <summary>
    /// Container that holds all information relevant data for the Vendor Payment Methods report.
    /// </summary>
    internal class PaymentMethodData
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
        /// Defines the Customer/Vendor ID.
        /// </summary>
        public string CustomerVendorId { get; set; }

        /// <summary>
        /// Specifies Vendor Name.
        /// </summary>
        public string VendorName { get; set; }

        /// <summary>
        /// Holds the value of accepted payment methods.
        /// </summary>
        public string AcceptedPaymentMethods { get; set; }

        /// <summary>
        /// Holds the value of default payment method.
        /// </summary>
        public string DefaultPaymentMethod { get; set; }

        /// <summary>
        /// The Date the record on the vendor was last updated.
        /// </summary>
        public DateTime NvpDateUpdated { get; set; }

        public PaymentMethodData()
        {

        }

        /// <summary>
        /// Takes in raw Json Object and collects this reports key data from it.
        /// </summary>
        /// <param name="json">Json Object</param>
        /// <param name="acceptedPaymentMethods">Takes in a string of all accepted payment methods seperated by comma</param>
        public PaymentMethodData(JToken json, string acceptedPaymentMethods)
        {
            Database = json["Database"]?.Value<string>();
            CompanyName = json["CompanyName"]?.Value<string>();
            CustomerVendorId = json["CustomerVendorId"]?.Value<string>();
            VendorName = json["VendorName"]?.Value<string>();
            DefaultPaymentMethod = json["DefaultPaymentMethod"]?.Value<string>();
            // An absent NvpDateUpdated falls back to default(DateTime), which is
            // DateTime.MinValue.
            NvpDateUpdated = json["NvpDateUpdated"]?.Value<DateTime>() ?? new DateTime();
            // This is the already-joined comma list; the constructor never reads
            // AcceptedPaymentMethods from the token.
            AcceptedPaymentMethods = acceptedPaymentMethods;
        }

        /// <summary>
        /// Yields one record per array element, with its AcceptedPaymentMethods items joined by
        /// commas. For example, ["ACH","Card"] becomes "ACH,Card". Input that is neither an array
        /// nor an object yields nothing.
        /// </summary>
        public static IEnumerable<PaymentMethodData> GetPaymentMethods(JToken json)
        {
            string tempCombinedList = "";
            bool appendNoComma = true;
            if (json is JArray array)
                foreach (var token in array)
                {
                    var acceptedPaymentMethods = token["AcceptedPaymentMethods"];
                    // Reset for each vendor so one vendor's methods never carry into the next.
                    tempCombinedList = "";
                    appendNoComma = true;

                    foreach (var paymentMethod in acceptedPaymentMethods)
                    {
                        // The first item is written without a leading comma. An empty list leaves
                        // the string "".
                        if (appendNoComma)
                        {
                            tempCombinedList += paymentMethod?.ToString();
                            appendNoComma = false;
                        }
                        else
                        {
                            tempCombinedList += "," + paymentMethod?.ToString();
                        }
                    }
                    yield return new PaymentMethodData(token, tempCombinedList);
                }
            else if (json is JObject obj)
            {
                // For a single object the methods are not read, so AcceptedPaymentMethods is
                // always "" here.
                yield return new PaymentMethodData(obj, tempCombinedList);
            }
        }
    }
}
