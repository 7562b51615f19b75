using Zalvario.Common.WPF.ViewModelBase.Classes;
using ViewModelBase = Zalvario.Common.WPF.ViewModelBase.Classes.ViewModelBase;

namespace Zalvario.Rps.Reporting.Pelletor;
/// <summary>
/// Interaction logic for MainWindow.xam
/// </summary>
public partial class MainWindow
{
    public MainWindow()
    {
        this.InitializeComponent();

        ((ViewModelBase)DataContext).RequestClose += (o, e) => this.Close();
    }
}
