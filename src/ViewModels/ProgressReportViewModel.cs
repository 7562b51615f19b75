/*
 * Backs a progress display with a status text and a cancel command. The token is taken from
 * CancellationTokenSource once, in the constructor. Work handed CancellationToken therefore sees
 * cancellation when the Cancel command calls Cancel on that same source.
 */
using System.Threading;
using System.Windows.Input;
using Zalvario.Common.WPF.ViewModelBase.Classes;

namespace Zalvario.Rps.Reporting.Pelletor.ViewModels
{
    internal class ProgressReportViewModel : ViewModelBase
    {
        #region Private fields

        private string _currentStatus;

        private CancellationToken _cancellationToken;

        #endregion

        #region Public fields, properties & enumerations

        /// <summary>
        /// A public field, so code outside this view model can cancel too. Replacing it after
        /// construction would leave CancellationToken tied to the old source.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();

        public string CurrentStatus
        {
            get => _currentStatus;
            set => SetProperty(ref _currentStatus, value);
        }

        public CancellationToken CancellationToken
        {
            get => _cancellationToken;
            set => SetProperty(ref _cancellationToken, value);
        }

        private RelayCommand _cancelCommand;

        public ICommand Cancel => _cancelCommand ?? (_cancelCommand = new RelayCommand(CanDoCancel, DoCancel));

        #endregion

        #region Private methods


        private bool CanDoCancel(object param)
        {
            return true;
        }

        private void DoCancel(object param)
        {
            CancellationTokenSource.Cancel();
        }

        #endregion

        #region Constructors and destructors
        public ProgressReportViewModel() : base(null)
        {
            CancellationToken = CancellationTokenSource.Token;

        }
        #endregion
    }
}
