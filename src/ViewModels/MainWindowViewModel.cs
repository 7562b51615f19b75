/*
 * Hosts the page shown in the main window. CurrentViewModel holds the active page and starts as a
 * new login page. That page receives this instance, so it and the pages after it can swap
 * CurrentViewModel themselves.
 */
using Zalvario.Common.WPF.DialogService;
using Zalvario.Common.WPF.ViewModelBase;
using Zalvario.Common.WPF.ViewModelBase.Classes;

namespace Zalvario.Rps.Reporting.Pelletor.ViewModels
{
    internal class MainWindowViewModel : ViewModelBase
    {
        #region Private fields
        private ViewModelBase _currentViewModel;
        #endregion
        #region Public fields, properties & enumerations
        /// <summary>
        /// Login assigns a ReportViewModel here, and LoginViewModel.Show sets the login page back.
        /// </summary>
        public ViewModelBase CurrentViewModel
        {
            get => _currentViewModel;
            set => SetProperty(ref _currentViewModel, value);
        }
        #endregion
        #region Constructors and destructors
        public MainWindowViewModel():base(null)
        {
            // start with the login page.
            CurrentViewModel = new LoginViewModel(this);
            
            // establish static services for all ViewModels.
            DialogService = new DialogService();
            Alerter = new Alerter();
        }
        #endregion
    }
}
