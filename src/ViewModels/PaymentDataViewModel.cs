/*
 * Collects unprocessed payments from raw JSON report data into one observable list for binding.
 * The constructor fills the list at once. Each array element holds one company's result, and each
 * payment parsed from its "report" token gets that element's Database and CompanyName before it is
 * added.
 */
using System.Collections.ObjectModel;
using Zalvario.Common.WPF.ViewModelBase.Classes;
using Zalvario.Rps.Reporting.Pelletor.ReportData;
using Newtonsoft.Json.Linq;

namespace Zalvario.Rps.Reporting.Pelletor.ViewModels
{
    internal class PaymentDataViewModel : ViewModelBase
    {
        #region Private fields


        private ObservableCollection<UnprocessedPaymentData> _listOfPayments;

        #endregion

        #region Public fields, properties & enumerations
        public ObservableCollection<UnprocessedPaymentData> ListOfPayments
        {
            get => _listOfPayments;
            set => SetProperty(ref _listOfPayments, value);
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Assigns a fresh collection to ListOfPayments first, so rebuilding never appends to older
        /// results; an empty array yields an empty list.
        /// </summary>
        private void BuildListOfPayments(JArray rawData)
        {
            ListOfPayments = new ObservableCollection<UnprocessedPaymentData>();

            foreach (var item in rawData)
            {
                string databaseName = item["Database"].Value<string>();
                string companyName = item["CompanyName"].Value<string>();

                foreach (var payment in UnprocessedPaymentData.GetUnprocessedPayments(item["report"]))
                {
                    payment.Database = databaseName;
                    payment.CompanyName = companyName;
                    ListOfPayments.Add(payment);
                }
            }
        }

        #endregion

        #region Constructors and destructors
        public PaymentDataViewModel(JArray rawData):base(null)
        {
            BuildListOfPayments(rawData);
        }
        #endregion
    }
}
