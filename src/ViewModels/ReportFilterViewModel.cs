/*
 * Holds the date range and select-all choice a report is filtered by. The range defaults to the 60
 * days ending today, with both bounds at midnight because DateTime.Today carries no time part.
 */
using System;
using System.Data.SqlClient;
using Zalvario.Common.WPF.DialogService;
using Zalvario.Common.WPF.ViewModelBase;
using Zalvario.Common.WPF.ViewModelBase.Classes;

namespace Zalvario.Rps.Reporting.Pelletor.ViewModels
{
    internal class ReportFilterViewModel : ViewModelBase
    {
        #region Private fields
        private LoginViewModel _loginViewModel;
        private MainWindowViewModel _mainWindow;
        private SqlConnection _sqlConnection;
        private DateTime _fromDate;
        private DateTime _toDate;
        /// <summary>
        /// Nullable, and starts as null because the constructor never sets it.
        /// </summary>
        private bool? _selectAll;
        #endregion

        #region Public fields, properties & enumerations

        public DateTime FromDate
        {
            get => _fromDate;
            set => SetProperty(ref _fromDate, value);
        }
        public DateTime ToDate
        {
            get => _toDate;
            set => SetProperty(ref _toDate, value);
        }
        public bool? SelectAll
        {
            get => _selectAll;
            set => SetProperty(ref _selectAll, value);
        }
        #endregion
        #region Private methods
        #endregion
        #region Constructors and destructors
        public ReportFilterViewModel() : base(null)
        {
            // Example: on day 100 of a year, FromDate falls on day 40 and ToDate on day 100.
            FromDate = DateTime.Today.AddDays(-60);
            ToDate = DateTime.Today;
        }
        #endregion
    }
}
