/*
 * Checks that a new main window opens on the login screen. Tests run one at a time because the
 * dialog services and settings are process-wide.
 */
using Xunit;
using Zalvario.Rps.Reporting.Pelletor.ViewModels;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalvario.Rps.Reporting.Pelletor.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLoginScreen()
        {
            var main = new MainWindowViewModel();

            Assert.IsType<LoginViewModel>(main.CurrentViewModel);
        }
    }
}
