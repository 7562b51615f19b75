/*
 * Runs the report page opened after login. A company selector is built from either a SQL
 * connection or an offline folder. Each time ReportName is set, a new ReportsHandler supplies that
 * report's filter view model. Generating pulls raw data for the selected companies through the
 * handler, which passes back the data view model by callback. Afterwards the raw data can be saved
 * as JSON or written into an Excel workbook whose sheets depend on the report name.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Zalvario.Common.WPF.DialogService;
using Zalvario.Common.WPF.ViewModelBase;
using Zalvario.Common.WPF.ViewModelBase.Classes;
using Zalvario.Rps.Reporting.Pelletor.Reports;
using Zalvario.Rps.Reporting.Pelletor.Utils;

namespace Zalvario.Rps.Reporting.Pelletor.ViewModels
{
    internal class ReportViewModel : ViewModelBase
    {
        #region Private fields

        private LoginViewModel _loginViewModel;

        private MainWindowViewModel _mainWindow;

        private SqlConnection _sqlConnection;

        private string _reportName;

        private ViewModelBase _companySelector;

        private ViewModelBase _reportFilter;

        private ViewModelBase _reportData;

        private bool _isReady;

        private ObservableCollection<string> _reportList;

        private string _selectedReport;

        private RelayCommand _generateButtonCommand;

        private RelayCommand _excelButtonCommand;

        private RelayCommand _saveRawDataCommand;

        #endregion

        #region Public fields, properties & enumerations

        /// <summary>
        /// Replaced on every ReportName assignment, so earlier pulled RawData and its filter go
        /// with the replaced handler.
        /// </summary>
        public ReportsHandler ReportsHandler { get; set; }
        /// <summary>
        /// Setting the name, even to the same value, builds a new handler and swaps ReportFilter
        /// for that handler's filter view model.
        /// </summary>
        public string ReportName
        {
            get => _reportName;
            set
            {
                SetProperty(ref _reportName, value);
                ReportsHandler = new ReportsHandler(_reportName, _loginViewModel);
                ReportFilter = ReportsHandler.ReportFilterViewModel;
            }
        }

        public ViewModelBase CompanySelector
        {
            get => _companySelector;
            set => SetProperty(ref _companySelector, value);
        }

        public ViewModelBase ReportFilter
        {
            get => _reportFilter;
            set => SetProperty(ref _reportFilter, value);
        }

        public ViewModelBase ReportData
        {
            get => _reportData;
            set => SetProperty(ref _reportData, value);
        }
        public bool IsReady
        {
            get => _isReady;

            set => SetProperty(ref _isReady, value);
        }
        public ObservableCollection<string> ReportList
        {
            get => _reportList;
            set => SetProperty(ref _reportList, value);
        }

        /// <summary>
        /// Changing the selection clears ReportData and IsReady, which disables SaveRawData until
        /// Generate runs again. It does not itself set ReportName.
        /// </summary>
        public string SelectedReport
        {
            get => _selectedReport;
            set
            {
                SetProperty(ref _selectedReport, value);
                IsReady = false;
                ReportData = null;
            }
        }

        public ICommand GenerateButton =>
            _generateButtonCommand ?? (_generateButtonCommand = new RelayCommand(CanDoGenerateButton, DoGenerateButton));

        /// <summary>
        /// Casts CompanySelector, which both public constructors set to a CompanyListViewModel, and
        /// is enabled once at least one company is selected.
        /// </summary>
        private bool CanDoGenerateButton(object param)
        {
            return ((CompanyListViewModel)CompanySelector).SelectedCompanies.Count > 0;
        }

        /// <summary>
        /// IsReady becomes true only after PullRawData completes; the handler sets ReportData
        /// through the callback.
        /// </summary>
        private async void DoGenerateButton(object param)
        {
            await ReportsHandler.PullRawData(((CompanyListViewModel) CompanySelector).SelectedCompanies, vm => { ReportData = vm; });
            IsReady = true;
        }


        public ICommand ExportToExcel =>
            _excelButtonCommand ?? (_excelButtonCommand = new RelayCommand(CanDoExcelButton, DoExcelButton));

        /// <summary>
        /// Uses the same rule as Generate: it checks for selected companies, not IsReady.
        /// </summary>
        private bool CanDoExcelButton(object param)
        {
            return ((CompanyListViewModel)CompanySelector).SelectedCompanies.Count > 0;
        }

        /// <summary>
        /// The default name stamps the current time to the minute, so 14:05 gives a name ending in
        /// 1405.xlsx; cancelling the dialog does nothing.
        /// </summary>
        private void DoExcelButton(object param)
        {
            string defaultFileName = $"OutstandingPayments_{DateTime.Now:yyyyMMddHHmm}.xlsx";

            DialogService.GetFileName("Select workbook file name",
                fname => { CreateExcelExportWorkbook(fname); },
                () => { }, defaultFileName,
                "Excel Files|*.xls;*.xlsx;*.xlsm");

        }

        public ICommand SaveRawData =>
            _saveRawDataCommand ?? (_saveRawDataCommand = new RelayCommand(CanDoSaveRawData, DoSaveRawData));

        private bool CanDoSaveRawData(object param)
        {
            return IsReady;
        }

        /// <summary>
        /// The dialog starts at the login page's offline folder joined with the handler's default
        /// file name.
        /// </summary>
        private void DoSaveRawData(object param)
        {
            DialogService.GetFileName("Save raw data to file",
                fName =>
                {
                    ReportsHandler.SaveRawData(fName);
                }, () => { },
                Path.Combine(_loginViewModel.OfflineFolderPath, ReportsHandler.DefaultFileName), @"JSON file (*.json)|*.json");
        }

        #endregion

        #region Private methods

        #endregion

        #region Constructors and destructors
        public ReportViewModel(LoginViewModel loginViewModel, MainWindowViewModel mainWindow, SqlConnection sqlConnection):
            this(loginViewModel, mainWindow)
        {
            CompanySelector = new CompanyListViewModel(loginViewModel, mainWindow, sqlConnection);
        }
        public ReportViewModel(LoginViewModel loginViewModel, MainWindowViewModel mainWindow, string folderName):
            this(loginViewModel, mainWindow)
        {
            CompanySelector = new CompanyListViewModel(loginViewModel, mainWindow, folderName);
        }

        /// <summary>
        /// Shared setup. ReportName gets the first entry of ReportsHandler.ReportNames, or null
        /// when there are none, and that assignment already creates the first handler. The public
        /// constructors set CompanySelector after this runs.
        /// </summary>
        private ReportViewModel(LoginViewModel loginViewModel, MainWindowViewModel mainWindow):base(null)
        {
            _loginViewModel = loginViewModel;
            _mainWindow = mainWindow;

            ReportList = ReportsHandler.ReportNames();
            ReportName = ReportList.FirstOrDefault();
            
            IsReady = false;

            _sqlConnection = null;
        }
        #endregion

        #region Excel Export

        /// <summary>
        /// The three report flags and the sheet chosen below use exact, case-sensitive name
        /// matches. A name that matches none of the three still gets the workbook initialized and
        /// saved, with no report sheet built.
        /// </summary>
        private void CreateExcelExportWorkbook(string fileName)
        {
            try
            {
                // Forces the xlsx extension, so report.xls becomes report.xlsx, and that path is
                // also used when opening the workbook.
                fileName = Path.ChangeExtension(fileName, "xlsx");

                var excelBuilder = new ExcelOutstandingPaymentsBuilder();

                if (!excelBuilder.InitializeOutstandingPaymentsSheet(fileName, 
                    ReportName.Equals("Outstanding Checks Report"),
                    ReportName.Equals("Unprocessed Nvp Master Card Transactions Report"),
                    ReportName.Equals("Vendor Payment Methods Report"),
                    out string message))
                {
                    // Initialization and save failures return a message instead of throwing, so
                    // they are turned into exceptions to reach the catch below.
                    throw new Exception(message);
                }

                
                if (ReportName.Equals("Outstanding Checks Report"))
                {
                    excelBuilder.BuildOutstandingChecksInfoSheet(ReportsHandler.ReportFilterViewModel.FromDate,
                        ReportsHandler.ReportFilterViewModel.ToDate,
                        ReportsHandler.RawData);
                }

                if (ReportName.Equals("Unprocessed Nvp Master Card Transactions Report"))
                {
                    excelBuilder.BuildUnprocessedNVPInfoSheet(ReportsHandler.ReportFilterViewModel.FromDate,
                        ReportsHandler.ReportFilterViewModel.ToDate,
                        ReportsHandler.RawData);
                }

                if (ReportName.Equals("Vendor Payment Methods Report"))
                {
                    excelBuilder.BuildPaymentMethodsInfoSheet(ReportsHandler.ReportFilterViewModel.FromDate,
                        ReportsHandler.ReportFilterViewModel.ToDate,
                        ReportsHandler.RawData);
                }

                if (!excelBuilder.SaveOutstandingPaymentsSheet(out message))
                {
                    throw new Exception(message);
                }

                // Only a Yes reply opens the saved workbook; other replies just close the prompt.
                DialogService.Show("Outstanding Payments",
                    "The workbook has been created, do you want to open it?",
                    reply =>
                    {
                        if (reply == System.Windows.Forms.DialogResult.Yes)
                        {
                            excelBuilder.OpenWorkbook(fileName);
                        }
                    });
            }
            catch (Exception exception)
            {
                // Reports the error and then rethrows it to the caller of the file dialog
                // callback.
                Alerter.ReportException(exception);
                throw;
            }
        }
        #endregion
    }
}
