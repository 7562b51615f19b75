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
        /// <param name="AcceptedPaymentMethodsParm">Takes in a string of all accepted payment methods seperated by comma</param>
        public PaymentMethodData(Newtonsoft.Json.Linq.JToken json, string AcceptedPaymentMethodsParm)
        {
            Database = json["Database"]?.Value<string>();
            CompanyName = json["CompanyName"]?.Value<string>();
            CustomerVendorId = json["CustomerVendorId"]?.Value<string>();
            VendorName = json["VendorName"]?.Value<string>();
            DefaultPaymentMethod = json["DefaultPaymentMethod"]?.Value<string>();
            NvpDateUpdated = json["NvpDateUpdated"]?.Value<DateTime>() ?? new DateTime();
            AcceptedPaymentMethods = AcceptedPaymentMethodsParm;
        }

        public static IEnumerable<PaymentMethodData> GetPaymentMethods(Newtonsoft.Json.Linq.JToken json)
        {
            string tempCombinedList = "";
            bool appendNoComma = true;
            if (json is JArray array)
                foreach (var token in array)
                {
                    var token2 = token["AcceptedPaymentMethods"];
                    tempCombinedList = "";
                    appendNoComma = true;

                    foreach (var token3 in token2)
                    {
                        if (appendNoComma)
                        {
                            tempCombinedList += (token3)?.ToString();
                            appendNoComma = false;
                        }
                        else
                        {
                            tempCombinedList += "," + (token3)?.ToString();
                        }
                    }
                    yield return new PaymentMethodData(token, tempCombinedList);
                }
            else if (json is JObject obj)
            {
                yield return new PaymentMethodData(obj, tempCombinedList);
            }
        }
    }
}
