/*
 * Builds the data for one of three named reports as a JSON array with one row per company, and
 * shows a view of it. The constructor picks a default file name from the report name, and
 * PullRawData sends the work to the matching pull method. Offline, a pull method reads a saved
 * array from the offline folder. Online, it asks the connector for each selected company, then
 * loads that company's master data into Company so the company name can be stamped onto the row.
 * Errors and cancellation are reported through the progress view's status text and a null result,
 * and RawData holds the last array for SaveRawData.
 */
using Zalvario.Common.WPF.ViewModelBase.Classes;
using Zalvario.Meep.Connector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.Generic;
using Zalvario.Rps.Reporting.Pelletor.ViewModels;
using Zalvario.Rps.Reporting.Pelletor.ReportData;

namespace Zalvario.Rps.Reporting.Pelletor.Reports
{
    /// <summary>
    /// Provides all information needed to pull and save report in json format.
    /// </summary>
    internal class ReportsHandler
    {
        /// <summary>
        /// These names serve both as the entries that ReportNames returns and as the keys that the
        /// constructor and PullRawData compare against with string.Equals, which is ordinal and
        /// case-sensitive, so a caller must pass one of them exactly.
        /// </summary>
        private static readonly string OutstandingChecksReport = "Outstanding Checks Report";
        private static readonly string UnprocessedNvpMastercardTransactionsReport = "Unprocessed Nvp Master Card Transactions Report";
        private static readonly string VendorPaymentMethod = "Vendor Payment Methods Report";

        /// <summary>
        /// Holds the filter settings of the report.
        /// </summary>
        public ReportFilterViewModel ReportFilterViewModel { get; set; }

        /// <summary>
        /// Holds the login settings used to connect.
        /// </summary>
        public LoginViewModel LoginViewModel { get; set; }

        /// <summary>
        /// Holds the polling rate in milliseconds.
        /// </summary>
        public int PollingRate { get; set; }

        /// <summary>
        /// Holds the name of the report.
        /// </summary>
        public string ReportName { get; set; }

        /// <summary>
        /// Holds the default file name of the saved report.
        /// </summary>
        public string DefaultFileName { get; set; }

        /// <summary>
        /// Holds the raw data of the report.
        /// </summary>
        public JArray RawData { get; set; }

        /// <summary>
        /// Holds the configuration of the current company.
        /// </summary>
        public CompanyConfiguration Company { get; set; }

        /// <summary>
        /// Represents the collection of Names of this report.
        /// </summary>
        public static ObservableCollection<string> ReportNames()
        {
            // A new collection is built on each call, so changes a caller makes to it never reach
            // other callers.
            return new ObservableCollection<string>
            {
                OutstandingChecksReport, UnprocessedNvpMastercardTransactionsReport, VendorPaymentMethod
            };
        }

        /// <summary>
        /// For a name that matches none of the three, ReportFilterViewModel and DefaultFileName
        /// stay null, and a later pull returns null without reaching them. A null reportName throws
        /// on the first Equals.
        /// </summary>
        public ReportsHandler(string reportName, LoginViewModel loginViewModel)
        {
            ReportName = reportName;
            LoginViewModel = loginViewModel;
            // The 1000 ms polling rate is passed to every connector report call made by the pull
            // methods.
            PollingRate = 1000;
            if (reportName.Equals(OutstandingChecksReport))
            {
                ReportFilterViewModel = new ReportFilterViewModel();
                DefaultFileName = "OutstandingChecksReport.json";
                // Returning early skips the remaining name checks, since the names are distinct.
                return;
            }
            if (reportName.Equals(UnprocessedNvpMastercardTransactionsReport))
            {
                ReportFilterViewModel = new ReportFilterViewModel();
                DefaultFileName = "UnprocessedNvpMastercardTransactionsReport.json";
                return;
            }
            if (reportName.Equals(VendorPaymentMethod))
            {
                ReportFilterViewModel = new ReportFilterViewModel();
                DefaultFileName = "VendorPaymentMethod.json";
            }
        }

        /// <summary>
        /// Pulls the raw data of the report for the selected companies.
        /// </summary>
        public async Task<JArray> PullRawData(IList<string> selectedCompanies, Action<ViewModelBase> show)
        {
            // Clearing RawData first means that a pull which fails before assigning a new array
            // leaves RawData null rather than holding the previous report.
            RawData = null;
            var progressReport = new ProgressReportViewModel();
            // The progress view is shown before any download starts, and its CancellationToken is
            // the one the pull methods pass to the connector and check after each company.
            show(progressReport);
            progressReport.CurrentStatus = "Prepare to download";
            if (ReportName.Equals(OutstandingChecksReport))
            {
                return await PullOutstandingChecksData(selectedCompanies, show, progressReport);
            }
            if (ReportName.Equals(UnprocessedNvpMastercardTransactionsReport))
            {
                return await PullUnprocessedNvpMastercardTransactionsData(selectedCompanies, show, progressReport);
            }
            if (ReportName.Equals(VendorPaymentMethod))
            {
                return await PullVendorPaymentMethodData(selectedCompanies, show, progressReport);
            }
            // An unknown report name returns null and leaves the progress view showing the
            // preparation status.
            return null;
        }

        private async Task<JArray> PullOutstandingChecksData(IList<string> selectedCompanies, Action<ViewModelBase> show, ProgressReportViewModel progressReport)
        {
            try
            {
                if (LoginViewModel.IsOffline)
                {
                    // Offline mode skips the database entirely and takes the whole array from one
                    // file named by DefaultFileName in the offline folder, such as a file written
                    // earlier by SaveRawData.
                    RawData = PullRawDataOffline(Path.Combine(LoginViewModel.OfflineFolderPath, DefaultFileName));
                }
                else
                {
                    string systemDatabase = LoginViewModel.SystemDatabase;
                    DateTime fromDate = ReportFilterViewModel.FromDate;
                    DateTime toDate = ReportFilterViewModel.ToDate;
                    // Connector.SystemDatabase is set once through a static member before the
                    // loop, so it applies to every connector call made after this point.
                    Connector.SystemDatabase = systemDatabase;
                    RawData = new JArray();
                    foreach (string company in selectedCompanies)
                    {
                        progressReport.CurrentStatus = "Downloading report for company " + company;
                        string message;
                        string connectionString = LoginViewModel.BuildConnectionString(company);
                        string result = await Connector.ReportHandler.OutstandingChecksReportAsync(connectionString, company, fromDate, toDate, progressReport.CancellationToken, PollingRate);
                        // If cancellation was requested while this company downloaded, its result
                        // is dropped and control moves to the cancellation handler, which keeps
                        // the rows already added.
                        progressReport.CancellationToken.ThrowIfCancellationRequested();
                        string systemConnectionString = LoginViewModel.BuildConnectionString(systemDatabase);
                        // The result and message of GetCompanyInfo are ignored, so the CompanyName
                        // stamped below is whatever Company holds after the call, even when
                        // loading the master data failed.
                        GetCompanyInfo(systemConnectionString, company, out message);
                        // A result of length zero or one is taken as having no data, and that
                        // company adds no row. For example, "" or a single character is skipped.
                        if (result.Length > 1)
                        {
                            JObject reportJson = JObject.Parse(result);
                            // An error object at the top level stops the whole pull: the status
                            // shows its target, no view is shown and null is returned, even if
                            // earlier companies already added rows to RawData.
                            if (reportJson.SelectToken("error") != null)
                            {
                                progressReport.CurrentStatus = string.Format("Error : {0}", reportJson["error"]["target"]);
                                return null;
                            }
                            // The row starts with Database and then CompanyName, and the report
                            // fields are merged last. If the report JSON has a property with
                            // either name and a non-container value, the merge replaces the
                            // stamped value.
                            JObject row = JObject.Parse("{\"Database\":\"" + company + "\"}");
                            row.Merge(JObject.Parse("{\"CompanyName\":\"" + Company.CompanyName + "\"}"));
                            row.Merge(reportJson);
                            RawData.Add(row);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // When at least one company finished before cancellation, the catch falls through,
                // so the partial array is still shown and returned.
                if (RawData.Count == 0)
                {
                    progressReport.CurrentStatus = "Operation Cancelled";
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing offline file, a JSON parse error or a
                // connector exception, ends the pull with the innermost message in the status and
                // a null result.
                progressReport.CurrentStatus = "Unexpected error occurred " + Utils.GetInnerMessage(ex);
                return null;
            }
            // Reaching this point means the array holds every company processed, or only those
            // finished before cancellation, and the report's own view model is built over it.
            show(new CheckDataViewModel(RawData));
            return RawData;
        }

        /// <summary>
        /// Same flow as the outstanding checks pull. It differs only in the connector call and in
        /// the view model shown at the end.
        /// </summary>
        private async Task<JArray> PullUnprocessedNvpMastercardTransactionsData(IList<string> selectedCompanies, Action<ViewModelBase> show, ProgressReportViewModel progressReport)
        {
            try
            {
                if (LoginViewModel.IsOffline)
                {
                    RawData = PullRawDataOffline(Path.Combine(LoginViewModel.OfflineFolderPath, DefaultFileName));
                }
                else
                {
                    string systemDatabase = LoginViewModel.SystemDatabase;
                    DateTime fromDate = ReportFilterViewModel.FromDate;
                    DateTime toDate = ReportFilterViewModel.ToDate;
                    Connector.SystemDatabase = systemDatabase;
                    RawData = new JArray();
                    foreach (string company in selectedCompanies)
                    {
                        progressReport.CurrentStatus = "Downloading report for company " + company;
                        string message;
                        string connectionString = LoginViewModel.BuildConnectionString(company);
                        string result = await Connector.ReportHandler.UnprocessedNvpMastercardTransactionsReportAsync(connectionString, company, fromDate, toDate, progressReport.CancellationToken, PollingRate);
                        progressReport.CancellationToken.ThrowIfCancellationRequested();
                        string systemConnectionString = LoginViewModel.BuildConnectionString(systemDatabase);
                        GetCompanyInfo(systemConnectionString, company, out message);
                        if (result.Length > 1)
                        {
                            JObject reportJson = JObject.Parse(result);
                            if (reportJson.SelectToken("error") != null)
                            {
                                progressReport.CurrentStatus = string.Format("Error : {0}", reportJson["error"]["target"]);
                                return null;
                            }
                            JObject row = JObject.Parse("{\"Database\":\"" + company + "\"}");
                            row.Merge(JObject.Parse("{\"CompanyName\":\"" + Company.CompanyName + "\"}"));
                            // Merges a fresh parse of the same result instead of reportJson, which
                            // gives the same properties.
                            row.Merge(JObject.Parse(result));
                            RawData.Add(row);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                if (RawData.Count == 0)
                {
                    progressReport.CurrentStatus = "Operation Cancelled";
                    return null;
                }
            }
            catch (Exception ex)
            {
                progressReport.CurrentStatus = "Unexpected error occurred " + Utils.GetInnerMessage(ex);
                return null;
            }
            // Unprocessed transactions are shown through PaymentDataViewModel, built over the same
            // RawData array that is returned.
            show(new PaymentDataViewModel(RawData));
            return RawData;
        }

        /// <summary>
        /// Same flow as the other two pulls. The filter's date range is still passed to the
        /// connector's vendor payment method call.
        /// </summary>
        private async Task<JArray> PullVendorPaymentMethodData(IList<string> selectedCompanies, Action<ViewModelBase> show, ProgressReportViewModel progressReport)
        {
            try
            {
                if (LoginViewModel.IsOffline)
                {
                    RawData = PullRawDataOffline(Path.Combine(LoginViewModel.OfflineFolderPath, DefaultFileName));
                }
                else
                {
                    string systemDatabase = LoginViewModel.SystemDatabase;
                    DateTime fromDate = ReportFilterViewModel.FromDate;
                    DateTime toDate = ReportFilterViewModel.ToDate;
                    Connector.SystemDatabase = systemDatabase;
                    RawData = new JArray();
                    foreach (string company in selectedCompanies)
                    {
                        progressReport.CurrentStatus = "Downloading report for company " + company;
                        string message;
                        string connectionString = LoginViewModel.BuildConnectionString(company);
                        string result = await Connector.ReportHandler.VendorPaymentMethodAsync(connectionString, company, fromDate, toDate, progressReport.CancellationToken, PollingRate);
                        progressReport.CancellationToken.ThrowIfCancellationRequested();
                        string systemConnectionString = LoginViewModel.BuildConnectionString(systemDatabase);
                        GetCompanyInfo(systemConnectionString, company, out message);
                        if (result.Length > 1)
                        {
                            JObject reportJson = JObject.Parse(result);
                            if (reportJson.SelectToken("error") != null)
                            {
                                progressReport.CurrentStatus = string.Format("Error : {0}", reportJson["error"]["target"]);
                                return null;
                            }
                            JObject row = JObject.Parse("{\"Database\":\"" + company + "\"}");
                            row.Merge(JObject.Parse("{\"CompanyName\":\"" + Company.CompanyName + "\"}"));
                            row.Merge(JObject.Parse(result));
                            RawData.Add(row);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                if (RawData.Count == 0)
                {
                    progressReport.CurrentStatus = "Operation Cancelled";
                    return null;
                }
            }
            catch (Exception ex)
            {
                progressReport.CurrentStatus = "Unexpected error occurred " + Utils.GetInnerMessage(ex);
                return null;
            }
            // The vendor payment method rows are shown through PaymentMethodDataViewModel.
            show(new PaymentMethodDataViewModel(RawData));
            return RawData;
        }

        private JArray PullRawDataOffline(string fileName)
        {
            using (var reader = new StreamReader(fileName))
            {
                // The file must hold a JSON array at the top level, or JArray.Parse throws and the
                // caller's catch-all handles it. The reader is disposed once the text is read.
                return JArray.Parse(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Saves the raw data of the report to the given file.
        /// </summary>
        public void SaveRawData(string fileName)
        {
            // JToken.ToString writes indented JSON, and this is the text that an offline pull
            // parses back with JArray.Parse.
            File.WriteAllText(fileName, RawData.ToString());
        }

        /// <summary>
        /// Loads the master details of the given company.
        /// </summary>
        public bool GetCompanyInfo(string connectionString, string dbName, out string message)
        {
            // Company is replaced before the query, so even when loading fails it refers to the
            // requested database, with only DatabaseName set here.
            Company = new CompanyConfiguration { DatabaseName = dbName };
            try
            {
                // The connection lives only for the master-details query and is disposed as soon
                // as it returns.
                using (SqlConnection connection = ConnectionFactory.GetConnection(connectionString))
                {
                    Company.GetCompanyMasterDetails(connection, dbName);
                }
                message = "";
                return true;
            }
            catch (Exception)
            {
                // Every exception is swallowed here. The caller learns of the failure only through
                // the false return and this message.
                message = "Unable to get Master Company Data.";
                return false;
            }
        }
    }
}
