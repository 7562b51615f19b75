/*
 * Flattens raw JSON report data into one observable list of outstanding checks for binding. Each
 * element of the array is one company's result, and the constructor builds the list at once. Every
 * check parsed from that element's "report" token is tagged with the element's Database and
 * CompanyName before it is added.
 */
using System.Collections.ObjectModel;
using Zalvario.Common.WPF.ViewModelBase.Classes;
using Zalvario.Rps.Reporting.Pelletor.ReportData;
using Newtonsoft.Json.Linq;

namespace Zalvario.Rps.Reporting.Pelletor.ViewModels
{
    internal class CheckDataViewModel : ViewModelBase
    {
        #region Private fields

        private ObservableCollection<OutstandingCheckData> _listOfChecks;

        #endregion

        #region Public fields, properties & enumerations
        public ObservableCollection<OutstandingCheckData> ListOfChecks
        {
            get => _listOfChecks;
            set => SetProperty(ref _listOfChecks, value);
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Replaces ListOfChecks with a new collection before filling it, so results never pile
        /// onto an older list; an empty array gives an empty list.
        /// </summary>
        private void BuildListOfChecks(JArray rawData)
        {
            ListOfChecks = new ObservableCollection<OutstandingCheckData>();

            foreach (var item in rawData)
            {
                string databaseName = item["Database"].Value<string>();
                string companyName = item["CompanyName"].Value<string>();

                foreach (var check in OutstandingCheckData.GetOutstandingChecks(item["report"]))
                {
                    check.Database = databaseName;
                    check.CompanyName = companyName;
                    ListOfChecks.Add(check);
                }
            }
        }

        #endregion

        #region Constructors and destructors
        public CheckDataViewModel(JArray rawData):base(null)
        {
            BuildListOfChecks(rawData);
        }
        #endregion
    }
}
