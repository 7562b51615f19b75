/*
 * Builds an Excel report of outstanding payments with EPPlus. The builder opens or creates an
 * .xlsx file, removes its sheets, and then adds up to three sheets: outstanding checks,
 * unprocessed NVP card payments and vendor payment methods. Each sheet class flattens a JSON array
 * of per-company reports into rows and keeps them in a static list shared by every instance. It
 * then writes that list as a table under a title. Callers must initialise first, then call the
 * Build methods for the sections they enabled, then save; OpenWorkbook can afterwards launch the
 * saved file.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Diagnostics;
using System.IO;
using Zalvario.Rps.Reporting.Pelletor.ReportData;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Zalvario.Rps.Reporting.Pelletor.Utils
{
   /// <summary>
   /// Serves both as one row of the payment-methods sheet and as the writer of that sheet; the
   /// public properties, in declaration order, become columns A to E, so the column letters below
   /// depend on that order.
   /// </summary>
   public class ExcelPaymentMethodsInfo
   {
      /// <summary>
      /// Static, so every instance shares one row list; AddPaymentMethodsInfo replaces it and
      /// AddSheetToWorkbook reads it, which is why the fill must come first.
      /// </summary>
      private static List<ExcelPaymentMethodsInfo> PaymentMethodsInfo = new List<ExcelPaymentMethodsInfo>();
      public string Company_Name { get; set; }
      public string Customer_Vendor_ID { get; set; }
      public string Vendor_Name { get; set; }
      public string Default_Payment_Method { get; set; }
      public DateTime Date_Updated { get; set; }
      /// <summary>
      /// Date_Updated is the fifth public property, hence column E.
      /// </summary>
      private static string ColumnDateUpdated { get { return "E"; } }

      /// <summary>
      /// Writes the date range in B1, a merged title across C1:F1, and the shared rows as a table
      /// with the header on row 3 and data from row 4, then applies column formats and auto-fit.
      /// </summary>
      public bool AddSheetToWorkbook(DateTime dateFrom, DateTime dateTo, ExcelPackage ExcelPackage)
      {

         // Worksheet names must be unique within a package, so adding this sheet twice to one
         // package without clearing it fails.
         ExcelWorksheet oSheet = ExcelPackage.Workbook.Worksheets.Add("Payment Method Info");
         oSheet.Cells[1, 2].Value = string.Format("Date filter: {0:d} to {1:d}", dateFrom, dateTo);
         // Moves the new sheet so it sits right after the workbook's first sheet.
         ExcelPackage.Workbook.Worksheets.MoveAfter(oSheet.Index, 1);

         oSheet.Cells["C1:F1"].Merge = true;

         //format title
         oSheet.Cells["C1"].Value = "Payment Methods Information";
         oSheet.Cells["C1"].Style.Font.Bold = true;
         oSheet.Cells["C1"].Style.Font.Size = 24;

         //insert List
         oSheet.Cells[3, 1].LoadFromCollection<ExcelPaymentMethodsInfo>(PaymentMethodsInfo, true);

         //Set bold to header
         oSheet.Row(3).Style.Font.Bold = true;

         //Format Columns
         var iCol = ExcelOutstandingPaymentsBuilder.ColNumber(ColumnDateUpdated);
         oSheet.Column(iCol).Style.Numberformat.Format = "yyyy-mm-dd";
         oSheet.Column(iCol).Width = 15;

         // Dimension is the used range, from A1 to the last data cell; it always exists here
         // because the header row is written even when there are zero rows.
         oSheet.Cells[oSheet.Dimension.Address].AutoFitColumns();

         // Always true; failures surface as exceptions instead.
         return true;
      }
      /// <summary>
      /// Clears the shared list before refilling, so rows from an earlier call never carry over;
      /// AddRange enumerates the lazy iterator at once, so JSON errors surface here.
      /// </summary>
      public bool AddPaymentMethodsInfo(JArray rawData)
      {
         PaymentMethodsInfo.Clear();
         PaymentMethodsInfo.AddRange(GetExcelPaymentMethodsData(rawData));
         return true;
      }

      /// <summary>
      /// Lazy iterator: nothing is read until it is enumerated. Each element of rawData must carry
      /// Database, CompanyName and report, and each payment-method row under report yields one
      /// output row tagged with that element's company name. For example, two companies with three
      /// and two rows give five rows, in input order.
      /// </summary>
      public static IEnumerable<ExcelPaymentMethodsInfo> GetExcelPaymentMethodsData(JArray rawData)
      {
         foreach (JToken client in rawData)
         {
            string dbName = client["Database"].Value<string>();
            string companyName = client["CompanyName"].Value<string>();
            

            JToken report = client["report"];
            foreach (PaymentMethodData customerRow in PaymentMethodData.GetPaymentMethods(report))
            {
               ExcelPaymentMethodsInfo info = new ExcelPaymentMethodsInfo();
               // The source row is also stamped with its database and company; only the company
               // name reaches the sheet.
               customerRow.Database = dbName;
               customerRow.CompanyName = companyName;
               info.Company_Name = companyName;
               info.Customer_Vendor_ID = customerRow.CustomerVendorId;
               info.Vendor_Name = customerRow.VendorName;
               info.Default_Payment_Method = customerRow.DefaultPaymentMethod;
               info.Date_Updated = customerRow.NvpDateUpdated;
               yield return info;
            }
         }
      }
   }
   /// <summary>
   /// Same pattern as the payment-methods sheet, for unprocessed payments: columns A to F follow
   /// the property order, which puts Payment_Date in D, Payment_Amount in E and GP_Doc_Number in F.
   /// </summary>
   public class ExcelUnprocessedNVPInfo
   {
      private static List<ExcelUnprocessedNVPInfo> UnprocessedNVPInfo = new List<ExcelUnprocessedNVPInfo>();
      public string Company_Name { get; set; }
      public string Vendor_Number { get; set; }
      public string Vendor_Name { get; set; }
      public DateTime Payment_Date { get; set; }
      public decimal Payment_Amount { get; set; }
      public string GP_Doc_Number { get; set; }
      private static string ColumnPaymentAmount { get { return "E"; } }
      private static string ColumnPaymentDate { get { return "D"; } }
      private static string ColumnGPDoc { get { return "F"; } }

      public bool AddSheetToWorkbook(DateTime dateFrom, DateTime dateTo, ExcelPackage ExcelPackage)
      {

         ExcelWorksheet oSheet = ExcelPackage.Workbook.Worksheets.Add("Unprocessed NVP Info");
         oSheet.Cells[1, 2].Value = string.Format("Date filter: {0:d} to {1:d}", dateFrom, dateTo);
         ExcelPackage.Workbook.Worksheets.MoveAfter(oSheet.Index, 1);

         oSheet.Cells["C1:F1"].Merge = true;

         //format title
         oSheet.Cells["C1"].Value = "Unprocessed Nvp Master Card Transactions";
         oSheet.Cells["C1"].Style.Font.Bold = true;
         oSheet.Cells["C1"].Style.Font.Size = 24;

         //insert List
         oSheet.Cells[3, 1].LoadFromCollection<ExcelUnprocessedNVPInfo>(UnprocessedNVPInfo, true);

         //Set bold to header
         oSheet.Row(3).Style.Font.Bold = true;

         //Format Columns
         var iCol = ExcelOutstandingPaymentsBuilder.ColNumber(ColumnPaymentAmount);
         // Currency with thousands separators and two decimals, e.g. 1234.5 shows as $1,234.50.
         oSheet.Column(iCol).Style.Numberformat.Format = "$#,##0.00";
         oSheet.Column(iCol).Width = 15;

         iCol = ExcelOutstandingPaymentsBuilder.ColNumber(ColumnPaymentDate);
         oSheet.Column(iCol).Style.Numberformat.Format = "yyyy-mm-dd";
         oSheet.Column(iCol).Width = 15;

         iCol = ExcelOutstandingPaymentsBuilder.ColNumber(ColumnGPDoc);
         // Document numbers are only centred; their values stay as loaded.
         oSheet.Column(iCol).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

         oSheet.Cells[oSheet.Dimension.Address].AutoFitColumns();

         return true;
      }
      public bool AddUnprocessedNVPInfo(JArray rawData)
      {
         // Clearing first means a rebuild replaces the rows rather than appending to them.
         UnprocessedNVPInfo.Clear();
         UnprocessedNVPInfo.AddRange(GetExcelUnprocessedNVPData(rawData));
         return true;
      }

      /// <summary>
      /// Same flattening as the payment-methods rows, except that IssueDate becomes Payment_Date
      /// and ReferenceNumber becomes GP_Doc_Number.
      /// </summary>
      public static IEnumerable<ExcelUnprocessedNVPInfo> GetExcelUnprocessedNVPData(JArray rawData)
      {
         foreach (JToken client in rawData)
         {
            string dbName = client["Database"].Value<string>();
            string companyName = client["CompanyName"].Value<string>();
         
            JToken report = client["report"];
            foreach (UnprocessedPaymentData customerRow in UnprocessedPaymentData.GetUnprocessedPayments(report))
            {
               ExcelUnprocessedNVPInfo info = new ExcelUnprocessedNVPInfo();
               customerRow.Database = dbName;
               customerRow.CompanyName = companyName;
               info.Company_Name = companyName;
               info.Vendor_Number = customerRow.VendorNumber;
               info.Vendor_Name = customerRow.VendorName;
               info.Payment_Date = customerRow.IssueDate;
               info.Payment_Amount = customerRow.PaymentAmount;
               info.GP_Doc_Number = customerRow.ReferenceNumber;
               yield return info;
            }
         }
      }
   }
   /// <summary>
   /// Seven columns A to G. Because Check_Number sits in D, the date, amount and document number
   /// land one column further right than on the unprocessed-payments sheet, in E, F and G.
   /// </summary>
   public class ExcelOutstandingChecksInfo
   {
      private static List<ExcelOutstandingChecksInfo> OutstandingChecksInfo = new List<ExcelOutstandingChecksInfo>();
      public string Company_Name { get; set; }
      public string Vendor_Number { get; set; }
      public string Vendor_Name { get; set; }
      public string Check_Number { get; set; }
      public DateTime Check_Date { get; set; }
      public decimal Check_Amount { get; set; }
      public string GP_Doc_Number { get; set; }
      private static string ColumnCheckAmount { get { return "F"; } }
      private static string ColumnCheckDate { get { return "E"; } }
      private static string ColumnGPDoc { get { return "G"; } }

      public bool AddSheetToWorkbook(DateTime dateFrom, DateTime dateTo, ExcelPackage ExcelPackage)
      {

         ExcelWorksheet oSheet = ExcelPackage.Workbook.Worksheets.Add("Out Checks Information");
         oSheet.Cells[1, 2].Value = string.Format("Date filter: {0:d} to {1:d}", dateFrom, dateTo);
         ExcelPackage.Workbook.Worksheets.MoveAfter(oSheet.Index, 1);

         oSheet.Cells["C1:F1"].Merge = true;

         //format title
         oSheet.Cells["C1"].Value = "Outstanding Checks Information";
         oSheet.Cells["C1"].Style.Font.Bold = true;
         oSheet.Cells["C1"].Style.Font.Size = 24;

         //insert List
         oSheet.Cells[3, 1].LoadFromCollection<ExcelOutstandingChecksInfo>(OutstandingChecksInfo, true);

         //Set bold to header
         oSheet.Row(3).Style.Font.Bold = true;

         //Format Columns
         var iCol = ExcelOutstandingPaymentsBuilder.ColNumber(ColumnCheckAmount);
         oSheet.Column(iCol).Style.Numberformat.Format = "$#,##0.00";
         oSheet.Column(iCol).Width = 15;

         iCol = ExcelOutstandingPaymentsBuilder.ColNumber(ColumnCheckDate);
         oSheet.Column(iCol).Style.Numberformat.Format = "yyyy-mm-dd";
         oSheet.Column(iCol).Width = 15;

         iCol = ExcelOutstandingPaymentsBuilder.ColNumber(ColumnGPDoc);
         oSheet.Column(iCol).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

         oSheet.Cells[oSheet.Dimension.Address].AutoFitColumns();

         return true;
      }
      public bool AddOutstandingChecksInfo(JArray rawData)
      {
         OutstandingChecksInfo.Clear();
         OutstandingChecksInfo.AddRange(GetExcelOutstandingChecksData(rawData));
         return true;
      }

      public static IEnumerable<ExcelOutstandingChecksInfo> GetExcelOutstandingChecksData(JArray rawData)
      {
         foreach (JToken client in rawData)
         {
            string dbName = client["Database"].Value<string>();
            string companyName = client["CompanyName"].Value<string>();
            
            JToken report = client["report"];
            foreach (OutstandingCheckData customerRow in OutstandingCheckData.GetOutstandingChecks(report))
            {
               ExcelOutstandingChecksInfo info = new ExcelOutstandingChecksInfo();
               customerRow.Database = dbName;
               customerRow.CompanyName = companyName;
               info.Company_Name = companyName;
               info.Vendor_Number = customerRow.VendorNumber;
               info.Vendor_Name = customerRow.VendorName;
               info.Check_Number = customerRow.CheckNumber;
               info.Check_Date = customerRow.IssueDate;
               info.Check_Amount = customerRow.CheckAmount;
               info.GP_Doc_Number = customerRow.ReferenceNumber;
               yield return info;
            }
         }
      }
   }
   /// <summary>
   /// Holds one EPPlus package for the whole run. Its sheet objects exist only for sections enabled
   /// at initialisation, so a Build method for a disabled section finds a null property.
   /// </summary>
   public class ExcelOutstandingPaymentsBuilder
   {
      public ExcelPackage ExcelPackage { get; private set; }
      public ExcelOutstandingChecksInfo ExcelOutstandingChecksInfo { get; set; }
      public ExcelUnprocessedNVPInfo ExcelUnprocessedNVPInfo { get; set; }
      public ExcelPaymentMethodsInfo ExcelPaymentMethodsInfo { get; set; }
      private bool _includeOutstandingChecks;
      private bool _includeUnprocessedNVP;
      private bool _includePaymentMethods;
      /// <summary>
      /// Stores the section flags, opens the .xlsx and removes all of its sheets, so the report
      /// starts from an empty workbook. Returns false with the exception message instead of
      /// throwing; on success errorMessage is empty.
      /// </summary>
      public bool InitializeOutstandingPaymentsSheet(string fileName, bool includeOutstandingChecks, bool includeUnprocessedNVP,  bool includePaymentMethods, out string errorMessage)
      {
         _includeOutstandingChecks = includeOutstandingChecks;
         _includeUnprocessedNVP = includeUnprocessedNVP;
         _includePaymentMethods = includePaymentMethods;
         try
         {
            OpenTheWorkbook(fileName);
            DeleteAllSheets(ExcelPackage.Workbook);
            if (_includeOutstandingChecks)
            {
               ExcelOutstandingChecksInfo = new ExcelOutstandingChecksInfo();
            }
            if (_includeUnprocessedNVP)
            {
               ExcelUnprocessedNVPInfo = new ExcelUnprocessedNVPInfo();
            }
            if (_includePaymentMethods)
            {
               ExcelPaymentMethodsInfo = new ExcelPaymentMethodsInfo();
            }
            errorMessage = "";
            return true;
         }
         catch (Exception e)
         {
            errorMessage = e.Message;
            return false;
         }
      }
      private void OpenTheWorkbook(String fileName)
      {
         // The extension is forced to xlsx, e.g. "C:\Reports\Payments.xls" and
         // "C:\Reports\Payments" both become "C:\Reports\Payments.xlsx".
         FileInfo existingFile = new FileInfo(Path.ChangeExtension(fileName, "xlsx"));
         ExcelPackage = new ExcelPackage(existingFile);
      }

      private void DeleteAllSheets(ExcelWorkbook xlBook)
      {
         //Delete all sheets
         for (int i = xlBook.Worksheets.Count; i > 0; i--)
         {
            // Deleting from the last position down keeps the remaining positions valid; going
            // upward would shift sheets into positions already passed.
            xlBook.Worksheets.Delete(i);
         }
      }
      public bool BuildOutstandingChecksInfoSheet(DateTime dateFrom, DateTime dateTo, JArray rawData)
      {
         // Filling the rows sits outside the try, so JSON or conversion errors propagate
         // unchanged; only sheet-building failures are rewrapped with the section name and
         // message.
         ExcelOutstandingChecksInfo.AddOutstandingChecksInfo(rawData);
         try
         {
            return ExcelOutstandingChecksInfo.AddSheetToWorkbook(dateFrom, dateTo, ExcelPackage);
         }
         catch (Exception e)
         {
            throw new Exception("Could not create Oustanding Checks Information Sheet. Message: " + e.Message);
         }
      }
      public bool BuildUnprocessedNVPInfoSheet(DateTime dateFrom, DateTime dateTo, JArray rawData)
      {
         ExcelUnprocessedNVPInfo.AddUnprocessedNVPInfo(rawData);
         try
         {
            return ExcelUnprocessedNVPInfo.AddSheetToWorkbook(dateFrom, dateTo, ExcelPackage);
         }
         catch (Exception e)
         {
            throw new Exception("Could not create Unprocesed NVP Information Sheet. Message: " + e.Message);
         }
      }

      public bool BuildPaymentMethodsInfoSheet(DateTime dateFrom, DateTime dateTo, JArray rawData)
      {
         ExcelPaymentMethodsInfo.AddPaymentMethodsInfo(rawData);
         try
         {
            return ExcelPaymentMethodsInfo.AddSheetToWorkbook(dateFrom, dateTo, ExcelPackage);
         }
         catch (Exception e)
         {
            throw new Exception("Could not create Payment Methods Information Sheet. Message: " + e.Message);
         }
      }
      /// <summary>
      /// Writes the package to the file opened at initialisation; any error returns false with its
      /// message.
      /// </summary>
      public bool SaveOutstandingPaymentsSheet(out string errorMessage)
      {
         try
         {
            // Save 
            ExcelPackage.Save();
            errorMessage = "";
            return true;
         }
         catch (Exception e)
         {
            errorMessage = e.Message;
            return false;
         }
      }
      public void OpenWorkbook(String fileName)
      {
         // Starts the file with its associated program; unlike OpenTheWorkbook it applies no .xlsx
         // extension, so pass the saved path.
         Process.Start(fileName);
      }
      /// <summary>
      /// Converts a column letter string to its 1-based number, read right to left as base 26 with
      /// A=1 and no zero digit. Example: "E" gives 69-64=5; "ab" is upper-cased to "AB" and gives
      /// 2*1 + 1*26 = 28. An empty string gives 0, and characters outside A to Z are not checked.
      /// </summary>
      public static int ColNumber(String columnName)
      {
         String upColumnName = columnName.ToUpper();
         int colNumber = 0, exp = 1;
         for (int i = upColumnName.Length - 1; i >= 0; i--)
         {
            colNumber += (upColumnName[i] - 64) * exp;
            exp *= 26;
         }

         return colNumber;
      }
   }
}
