/*
 * Hooks the window to its view models: the window closes when the view model in its DataContext
 * raises RequestClose, and password box edits are copied into the login view model.
 */
using Zalvario.Common.WPF.ViewModelBase.Classes;
using ViewModelBase = Zalvario.Common.WPF.ViewModelBase.Classes.ViewModelBase;

namespace Zalvario.Rps.Reporting.Pelletor;
/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow
{
    public MainWindow()
    {
        // DataContext has to be in place once this returns, because the next line casts it and
        // subscribes to its close request.
        this.InitializeComponent();

        ((ViewModelBase)DataContext).RequestClose += (o, e) => this.Close();
    }

    private void WhenPasswordChanged(object sender, System.Windows.RoutedEventArgs e)
    {
        // PasswordBox.Password is not a bindable dependency property, so every change is pushed
        // into the LoginViewModel by hand.
        var passwordBox = (System.Windows.Controls.PasswordBox)sender;
        ((ViewModels.LoginViewModel)passwordBox.DataContext).Password = passwordBox.Password;
    }
}
