/*
 * Generates each of the three reports and checks what they show, export and save. Offline runs log
 * in with a folder and press Generate. Online runs build a ReportsHandler directly and pull
 * through the connector, which reads the same TestData files through MEEP_REPORTS_FOLDER and drops
 * rows whose IssueDate falls outside the filter. Each grid type is reduced to Database/CompanyName
 * strings, so one assertion fits all three.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;
using Zalvario.Common.WPF.ViewModelBase.Classes;
using Zalvario.Rps.Reporting.Pelletor.Reports;
using Zalvario.Rps.Reporting.Pelletor.ViewModels;

namespace Zalvario.Rps.Reporting.Pelletor.Tests
{
    public class ReportTests
    {
        private const string Checks = "Outstanding Checks Report";
        private const string Payments = "Unprocessed Nvp Master Card Transactions Report";
        private const string PaymentMethods = "Vendor Payment Methods Report";

        /// <summary>
        /// Logs in offline from the folder, picks the report by its display name and runs Generate,
        /// then returns the report screen for the test to inspect.
        /// </summary>
        private static ReportViewModel GenerateOffline(Session session, string folder, string reportName)
        {
            var report = session.LoginOffline(folder);
            report.ReportName = reportName;
            report.SelectedReport = reportName;
            report.GenerateButton.Execute(null);
            return report;
        }

        /// <summary>
        /// The Database and CompanyName of each row of the shown grid.
        /// </summary>
        private static IEnumerable<string> GridRows(ViewModelBase grid)
        {
            // Any other view model throws, so a test fails plainly when a progress or error screen
            // is shown instead of a grid.
            return grid switch
            {
                CheckDataViewModel checks => checks.ListOfChecks.Select(r => r.Database + "/" + r.CompanyName),
                PaymentDataViewModel payments => payments.ListOfPayments.Select(r => r.Database + "/" + r.CompanyName),
                PaymentMethodDataViewModel methods => methods.ListOfPaymentMethods.Select(r => r.Database + "/" + r.CompanyName),
                _ => throw new InvalidOperationException("Not a grid: " + grid)
            };
        }

        [Theory]
        [InlineData(Checks)]
        [InlineData(Payments)]
        [InlineData(PaymentMethods)]
        public void GenerateOfflineShowsTheRowsOfEachCompany(string reportName)
        {
            var report = GenerateOffline(new Session(), Session.TestData, reportName);

            Assert.True(report.IsReady);
            // Every report is expected to show two rows for TWO, followed by one for NWND.
            Assert.Equal(new[] { "TWO/Fabrikam, Inc.", "TWO/Fabrikam, Inc.", "NWND/Northwind Traders" }, GridRows(report.ReportData));
        }

        [Theory]
        [InlineData(Checks, "Out Checks Information", "Check Number", "00000000000001021")]
        [InlineData(Payments, "Unprocessed NVP Info", "Vendor Number", "ADVANCED0001")]
        [InlineData(PaymentMethods, "Payment Method Info", "Customer Vendor ID", "ADVANCED0001")]
        public void ExportWritesTheReportToAWorkbook(string reportName, string sheetName, string header, string firstValue)
        {
            var session = new Session();
            var report = GenerateOffline(session, Session.TestData, reportName);
            // A new temporary folder keeps this export apart from other runs; TestDialogs hands
            // this name back as the chosen file.
            string fileName = Path.Combine(Session.NewFolder(), "Report.xlsx");
            session.Dialogs.Answer = fileName;

            report.ExportToExcel.Execute(null);

            using (var package = new ExcelPackage(new FileInfo(fileName)))
            {
                var sheet = Assert.Single(package.Workbook.Worksheets);
                Assert.Equal(sheetName, sheet.Name);
                Assert.Equal("Company Name", sheet.Cells[3, 1].Value);
                // Row 3 holds the headers and row 4 the first data row; the named header is
                // searched for among the first seven columns. Row 6 is NWND because TWO's two rows
                // take rows 4 and 5.
                int column = Enumerable.Range(1, 7).First(c => header.Equals(sheet.Cells[3, c].Value));
                Assert.Equal(firstValue, sheet.Cells[4, column].Value);
                Assert.Equal("Northwind Traders", sheet.Cells[6, 1].Value);
            }
            // Exporting is expected to ask exactly one Yes/No question, which TestDialogs records
            // and answers No.
            Assert.Single(session.Dialogs.Questions);
        }

        [Fact]
        public void SavedRawDataIsReadBackOffline()
        {
            var session = new Session();
            var report = GenerateOffline(session, Session.TestData, Checks);
            string folder = Session.NewFolder();
            // Uses the same file name that the checks report has in TestData.
            session.Dialogs.Answer = Path.Combine(folder, "OutstandingChecksReport.json");

            report.SaveRawData.Execute(null);

            Assert.True(JToken.DeepEquals(report.ReportsHandler.RawData, JArray.Parse(File.ReadAllText(session.Dialogs.Answer))));
            // With the company list copied in, the new folder serves the checks report the way
            // TestData does, so the rows read back must match the first grid.
            File.Copy(Path.Combine(Session.TestData, "Companies.json"), Path.Combine(folder, "Companies.json"));
            var readBack = GenerateOffline(new Session(), folder, Checks);
            Assert.Equal(GridRows(report.ReportData), GridRows(readBack.ReportData));
        }

        #region Online, through the connector

        private static ReportsHandler OnlineHandler(string reportName, int pollingRate = 1)
        {
            // Points the connector at TestData. The variable is process-wide, which is one reason
            // the tests run one at a time.
            Environment.SetEnvironmentVariable("MEEP_REPORTS_FOLDER", Session.TestData);
            var login = new Session().Login;
            login.SelectedDatasource = "localhost";
            login.SelectedAuthentication = (int)LoginViewModel.AuthenticationTypes.Sql;
            login.UserId = "sa";
            login.Password = "secret";
            // The login is filled in but never executed. A polling rate of 1 ms keeps the
            // connector's delay short.
            return new ReportsHandler(reportName, login) { PollingRate = pollingRate };
        }

        /// <summary>
        /// Checks and payments are filtered by IssueDate against the range set below, leaving 2
        /// rows and 1 row. Payment methods pass a null row name to the connector and are not
        /// filtered, so all 3 rows remain.
        /// </summary>
        [Theory]
        [InlineData(Checks, 2)]
        [InlineData(Payments, 1)]
        [InlineData(PaymentMethods, 3)]
        public async Task GenerateOnlineKeepsTheRowsInsideTheDateRange(string reportName, int rows)
        {
            var handler = OnlineHandler(reportName);
            handler.ReportFilterViewModel.FromDate = new DateTime(2026, 3, 1);
            handler.ReportFilterViewModel.ToDate = new DateTime(2026, 10, 31);
            ViewModelBase shown = null;

            await handler.PullRawData(new[] { "TWO", "NWND" }, vm => shown = vm);

            Assert.Equal(new[] { "TWO", "NWND" }, handler.RawData.Select(c => (string)c["Database"]));
            Assert.Equal(rows, GridRows(shown).Count());
        }

        [Fact]
        public async Task GenerateOnlineForAnUnknownCompanyShowsTheError()
        {
            var handler = OnlineHandler(Checks);
            ProgressReportViewModel progress = null;

            // The connector answers NOPE with an error whose target names that company. The
            // callback keeps the last progress screen even if another view model is shown after
            // it.
            var rawData = await handler.PullRawData(new[] { "TWO", "NOPE" }, vm => progress = vm as ProgressReportViewModel ?? progress);

            Assert.Null(rawData);
            Assert.StartsWith("Error : ", progress.CurrentStatus);
            Assert.Contains("NOPE", progress.CurrentStatus);
        }

        [Fact]
        public async Task CancelWhileDownloadingEndsTheReport()
        {
            // A polling rate of one minute holds the connector in its cancellable delay, so Cancel
            // arrives before any file is read.
            var handler = OnlineHandler(Payments, 60000);
            ProgressReportViewModel progress = null;

            var pulling = handler.PullRawData(new[] { "TWO" }, vm => progress = vm as ProgressReportViewModel ?? progress);
            // Progress must already be set here, so the progress screen has to be shown before the
            // first await in PullRawData yields.
            progress.Cancel.Execute(null);

            Assert.Null(await pulling);
            Assert.Equal("Operation Cancelled", progress.CurrentStatus);
        }

        #endregion
    }
}
