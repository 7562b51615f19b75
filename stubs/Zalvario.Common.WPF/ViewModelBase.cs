// Stand-in for the maker's Zalvario.Common.WPF library (not served by any registry): the base of the program's view models.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Zalvario.Common.WPF.ViewModelBase.Classes
{
    /// <summary>
    /// Base of every view model: property change notification, close request and the shared dialog services.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// The dialogs shared by all view models.
        /// </summary>
        public static DialogService.DialogService DialogService { get; set; }

        /// <summary>
        /// Reports errors to the user for all view models.
        /// </summary>
        public static DialogService.Alerter Alerter { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the view model asks its window to close.
        /// </summary>
        public event EventHandler RequestClose;

        /// <param name="parent">The view model that owns this one; the program passes none.</param>
        public ViewModelBase(ViewModelBase parent = null)
        {
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged for the calling property, only when the value changes.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
