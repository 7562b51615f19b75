/*
 * Represents a selectable company row holding the company name, id and database, plus a selection
 * flag. Two factories build the list: one queries SQL Server system tables for companies the
 * current login may use that also have a complete connector configuration. The other reads the
 * same fields from a Companies.json file. Both start every company as selected.
 */
using Zalvario.Common.WPF.ViewModelBase.Classes;
using System.Data.SqlClient;
using System.Collections.ObjectModel;
using Zalvario.Meep.Connector;

using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;


namespace Zalvario.Rps.Reporting.Pelletor.ViewModels
{
   /// <summary>
   /// Each property stores its value through SetProperty from the base view model.
   /// </summary>
   internal class SelectableCompanyViewModel : ViewModelBase
   {
      private bool _selected;
      public bool Selected
      {
         get { return _selected; }
         set { SetProperty(ref _selected, value); }
      }

      private string _companyName;
      public string CompanyName
      {
         get { return _companyName; }
         set { SetProperty(ref _companyName, value); }
      }

      private int _companyId;
      public int CompanyId
      {
         get { return _companyId; }
         set { SetProperty(ref _companyId, value); }
      }

      private string _databaseName;
      public string DatabaseName
      {
         get { return _databaseName; }
         set { SetProperty(ref _databaseName, value); }
      }

      /// <summary>
      /// Opens the given connection, which must be closed on entry, and closes it in finally
      /// whether the query succeeds or throws.
      /// </summary>
      public static ObservableCollection<SelectableCompanyViewModel> GetList(SqlConnection sqlConnection)
      {
         try
         {
            sqlConnection.Open();
            // Keeps a company only when its database exists and the login can access it, and the
            // login either has no row in SY10500 or has a row in SY60100 for that company. Its id
            // must also be positive, and ClientId, CompanyId, ClientSecret, BaseUrl and
            // AuthenticationUrl in the configuration must all be non-blank after trimming.
            string sql = $"select CompanyName=CMPNYNAM, CompanyId = CMPANYID, DatabaseName = INTERID " +
                         $"{Environment.NewLine}from dbo.SY01500 co" +
                         $"{Environment.NewLine}inner join dbo.MEEP_NvoicepayConfiguration config" +
                         $"{Environment.NewLine}    on config.DatabaseName = co.INTERID" +
                         $"{Environment.NewLine} where DB_ID(INTERID) is not null" +
                         $"{Environment.NewLine}   AND HAS_DBACCESS(INTERID) > 0" +
                         $"{Environment.NewLine}   AND (not exists (select * from dbo.SY10500 where USERID = SYSTEM_USER)" +
                         $"{Environment.NewLine}        or exists (select * from dbo.SY60100 where USERID = SYSTEM_USER and CMPANYID = co.CMPANYID))" +
                         $"{Environment.NewLine}   AND CMPANYID > 0" +
                         $"{Environment.NewLine}   AND LTRIM(RTRIM(ISNULL(config.ClientId, ''))) <> '' AND LTRIM(RTRIM(ISNULL(config.CompanyId, ''))) <> ''" +
                         $"{Environment.NewLine}   AND LTRIM(RTRIM(ISNULL(config.ClientSecret, ''))) <> '' AND LTRIM(RTRIM(ISNULL(config.BaseUrl, ''))) <> ''" +
                         $"{Environment.NewLine}   AND LTRIM(RTRIM(ISNULL(config.AuthenticationUrl, ''))) <> ''";

            ObservableCollection<SelectableCompanyViewModel> result = new ObservableCollection<SelectableCompanyViewModel>();

            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
               cmd.CommandText = sql;
               using (SqlDataReader rs = cmd.ExecuteReader())
               {

                  while (rs.Read() == true)
                  {
                     SelectableCompanyViewModel selectableCompany = new SelectableCompanyViewModel();
                     // These casts need non-null values of matching types: a NULL name throws
                     // InvalidCastException, and CompanyId must come back as smallint for the
                     // Int16 unboxing to work. Names are trimmed of surrounding spaces.
                     selectableCompany.CompanyName = ((string)rs["CompanyName"]).Trim();
                     selectableCompany.CompanyId = (Int16)rs["CompanyId"];
                     selectableCompany.DatabaseName = ((string)rs["DatabaseName"]).Trim();
                     selectableCompany.Selected = true;
                     result.Add(selectableCompany);
                  }
               }
            }

            return result;
         }
         finally
         {
            if (sqlConnection != null)
            {
               sqlConnection.Close();
            }
         }
      }
      /// <summary>
      /// Reads Companies.json in folderPath, expecting a top-level Companies array of objects with
      /// CompanyName, CompanyId and DatabaseName; if the array is missing, the loop throws.
      /// </summary>
      public static ObservableCollection<SelectableCompanyViewModel> GetList(string folderPath)
      {
         ObservableCollection<SelectableCompanyViewModel> result = new ObservableCollection<SelectableCompanyViewModel>();

         using (StreamReader file = new StreamReader(Path.Combine(folderPath, "Companies.json")))
         {
            JObject companyObjects = JObject.Parse(file.ReadToEnd());
            JToken companyItems = companyObjects.SelectToken("$.Companies");
            foreach (JToken jToken in companyItems)
            {
               SelectableCompanyViewModel selectableCompany = new SelectableCompanyViewModel();
               selectableCompany.CompanyName = (string)jToken["CompanyName"];
               // The JToken conversion to Int16 throws for values outside its range; names are
               // taken as they are, without the trimming the database path does.
               selectableCompany.CompanyId = (Int16)jToken["CompanyId"];
               selectableCompany.DatabaseName = (string)jToken["DatabaseName"];
               selectableCompany.Selected = true;
               result.Add(selectableCompany);
            }
         }

         return result;
      }
   }
}
