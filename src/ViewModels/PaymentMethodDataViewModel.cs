/*
 * Gathers payment method records from raw JSON report data into one observable list for binding.
 * The list is built once in the constructor. Every array element is one company's result, and each
 * record that PaymentMethodData.GetPaymentMethods returns for its "report" token is stamped with
 * that element's Database and CompanyName.
 */
using System.Collections.ObjectModel;
using Zalvario.Common.WPF.ViewModelBase.Classes;
using Zalvario.Rps.Reporting.Pelletor.ReportData;
using Newtonsoft.Json.Linq;

namespace Zalvario.Rps.Reporting.Pelletor.ViewModels
{
    internal class PaymentMethodDataViewModel : ViewModelBase
    {
        #region Private fields

        private ObservableCollection<PaymentMethodData> _listOfPaymentMethods;

        #endregion

        #region Public fields, properties & enumerations
        public ObservableCollection<PaymentMethodData> ListOfPaymentMethods
        {
            get => _listOfPaymentMethods;
            set => SetProperty(ref _listOfPaymentMethods, value);
        }

        #endregion
        #region Private methods

        /// <summary>
        /// A new collection replaces ListOfPaymentMethods before filling. Records keep the company
        /// order of the array, then the order the parser returns them in, and an empty array gives
        /// an empty list.
        /// </summary>
        private void BuildListOfPaymentMethods(JArray rawData)
        {
            ListOfPaymentMethods = new ObservableCollection<PaymentMethodData>();

            foreach (var item in rawData)
            {
                string databaseName = item["Database"].Value<string>();
                string companyName = item["CompanyName"].Value<string>();

                foreach (var vendor in PaymentMethodData.GetPaymentMethods(item["report"]))
                {
                    vendor.Database = databaseName;
                    vendor.CompanyName = companyName;
                    ListOfPaymentMethods.Add(vendor);
                }
            }
        }

        #endregion

        #region Constructors and destructors
        public PaymentMethodDataViewModel(JArray rawData):base(null)
        {
            BuildListOfPaymentMethods(rawData);
        }
        #endregion
    }
}
