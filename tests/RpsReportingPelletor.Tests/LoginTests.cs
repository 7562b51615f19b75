/*
 * Drives the login screen through a Session, with the test in place of the user. It covers offline
 * login from a chosen folder, remembered preferences, the rule that SQL authentication needs a
 * user id, the alert for a folder without companies, and the company selection commands. Each test
 * builds a new Session, which installs its own dialogs and alert catcher, so answers and alerts do
 * not carry over.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zalvario.Rps.Reporting.Pelletor.ViewModels;

namespace Zalvario.Rps.Reporting.Pelletor.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginOfflineListsTheCompaniesOfTheChosenFolder()
        {
            var session = new Session();

            var report = session.LoginOffline(Session.TestData);

            var companies = ((CompanyListViewModel)report.CompanySelector).CompanyList;
            // Expects both companies in this order, with database names and company names paired
            // by position.
            Assert.Equal(new[] { "TWO", "NWND" }, companies.Select(c => c.DatabaseName));
            Assert.Equal(new[] { "Fabrikam, Inc.", "Northwind Traders" }, companies.Select(c => c.CompanyName));
            Assert.Empty(session.Alerter.Alerts);
        }

        [Fact]
        public void LoginRemembersThePreferences()
        {
            var session = new Session();
            // A fresh GUID makes these values differ from anything an earlier run left behind, so
            // only this login can have stored them.
            string userId = Guid.NewGuid().ToString();
            session.Login.UserId = userId;
            session.Login.SystemDatabase = "GP" + userId.Substring(0, 6);

            session.LoginOffline(Session.TestData);

            // A new Session starts from nothing, so these values can only come from the
            // user-scoped settings kept by the first login.
            var login = new Session().Login;
            Assert.Equal("Offline", login.SelectedDatasource);
            Assert.Equal((int)LoginViewModel.AuthenticationTypes.Windows, login.SelectedAuthentication);
            Assert.Equal(userId, login.UserId);
            Assert.Equal("GP" + userId.Substring(0, 6), login.SystemDatabase);
        }

        [Fact]
        public void LoginButtonRefusesSqlAuthenticationWithoutUserId()
        {
            var login = new Session().Login;
            // With SQL authentication, an empty user id must disable the button even though a
            // password is set. Switching to Windows enables the button and disables the user id
            // field.
            login.SelectedAuthentication = (int)LoginViewModel.AuthenticationTypes.Sql;
            login.UserId = "";
            login.Password = "secret";

            Assert.False(login.LoginButton.CanExecute(null));
            Assert.True(login.UserIdEnabled);

            login.SelectedAuthentication = (int)LoginViewModel.AuthenticationTypes.Windows;

            Assert.True(login.LoginButton.CanExecute(null));
            Assert.False(login.UserIdEnabled);
        }

        [Fact]
        public void FolderWithoutCompaniesIsAlertedAndTheLoginScreenStays()
        {
            var session = new Session();

            // An empty temporary folder: the test expects a FileNotFoundException alert and the
            // login screen to stay, so LoginOffline returns null.
            var report = session.LoginOffline(Session.NewFolder());

            Assert.Null(report);
            Assert.Same(session.Login, session.Main.CurrentViewModel);
            Assert.IsType<FileNotFoundException>(Assert.Single(session.Alerter.Alerts));
        }

        [Fact]
        public void CompanySelectionCommandsChangeTheSelection()
        {
            var session = new Session();
            var report = session.LoginOffline(Session.TestData);
            var companies = (CompanyListViewModel)report.CompanySelector;

            companies.SelectNoneCommand.Execute(null);
            Assert.Empty(companies.SelectedCompanies);
            Assert.False(report.GenerateButton.CanExecute(null));

            companies.CompanyList[1].Selected = true;
            // Only NWND is selected before the toggle, so inverting every company leaves just TWO.
            companies.ToggleSelectionCommand.Execute(null);
            Assert.Equal(new[] { "TWO" }, companies.SelectedCompanies);

            companies.SelectAllCommand.Execute(null);
            Assert.Equal(new[] { "TWO", "NWND" }, companies.SelectedCompanies);

            companies.BackButton.Execute(null);
            Assert.Same(session.Login, session.Main.CurrentViewModel);
        }
    }
}
