/*
 * Builds the program as it starts and stands in for the user. TestDialogs answers every file and
 * folder dialog with Answer and every Yes/No question with No, while TestAlerter collects alerts
 * instead of showing them. Session installs both into the static slots of ViewModelBase, so the
 * newest Session serves all view models.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Zalvario.Common.WPF.DialogService;
using Zalvario.Common.WPF.ViewModelBase.Classes;
using Zalvario.Rps.Reporting.Pelletor.ViewModels;

namespace Zalvario.Rps.Reporting.Pelletor.Tests
{
    /// <summary>
    /// Answers the program's dialogs in place of the user.
    /// </summary>
    internal class TestDialogs : DialogService
    {
        public string Answer { get; set; }

        public List<string> Questions { get; } = new List<string>();

        /// <summary>
        /// Ignores the title, filter and default name and never calls onCancelled, so a test must
        /// set Answer before a dialog opens.
        /// </summary>
        public override void GetFileName(string title, Action<string> onSelected, Action onCancelled, string defaultFileName, string filter) => onSelected(Answer);

        public override void GetFolderName(string title, Action<string> onSelected, Action onCancelled, string initialFolder) => onSelected(Answer);

        public override void Show(string caption, string message, Action<DialogResult> reply)
        {
            Questions.Add(message);
            // Questions lets tests count what was asked; No is the only reply ever given.
            reply(DialogResult.No);
        }
    }

    /// <summary>
    /// Catches the program's alerts.
    /// </summary>
    internal class TestAlerter : Alerter
    {
        public List<Exception> Alerts { get; } = new List<Exception>();

        public override void ReportException(Exception exception) => Alerts.Add(exception);
    }

    /// <summary>
    /// The program as it starts, with the test in place of the user.
    /// </summary>
    internal class Session
    {
        public static string TestData => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");

        public MainWindowViewModel Main { get; } = new MainWindowViewModel();
        public TestDialogs Dialogs { get; } = new TestDialogs();
        public TestAlerter Alerter { get; } = new TestAlerter();
        public LoginViewModel Login { get; }

        public Session()
        {
            // Must run before any dialog or alert. The cast below assumes the main window starts
            // on the login screen.
            ViewModelBase.DialogService = Dialogs;
            ViewModelBase.Alerter = Alerter;
            Login = (LoginViewModel)Main.CurrentViewModel;
        }

        public ReportViewModel LoginOffline(string folder)
        {
            // The folder is placed in Answer so that the dialog the login opens receives it. The
            // result is null when the login screen stays.
            Login.SelectedDatasource = "Offline";
            Login.SelectedAuthentication = (int)LoginViewModel.AuthenticationTypes.Windows;
            Dialogs.Answer = folder;
            Login.LoginButton.Execute(null);
            return Main.CurrentViewModel as ReportViewModel;
        }

        public static string NewFolder()
        {
            // A GUID name under the temp path gives each call an empty folder of its own.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }
    }
}
