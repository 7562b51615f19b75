/*
 * Lists the system ODBC data source names by calling the ODBC driver manager in odbc32.dll
 * directly. It allocates an environment handle, fetches the first system DSN, and keeps fetching
 * the next one while each call returns success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace Zalvario.Rps.Reporting.Pelletor.Utils
{
   public class OdbcDatasource
   {
      #region odbc imports

      //select source
      [DllImport("odbc32.dll")]
      public static extern int SQLDataSources
         (IntPtr EnvHandle,
         int Direction,
         StringBuilder ServerName,
         int ServerNameBufferLenIn,
         ref int ServerNameBufferLenOut,
         StringBuilder Driver,
         int DriverBufferLenIn,
         ref int DriverBufferLenOut);

      //allocate memory
      [DllImport("odbc32.dll")]
      public static extern int SQLAllocEnv(ref IntPtr EnvHandle);

      #endregion

      public string Name { get; set; }
      public string ServerName { get; set; }


      /// <summary>
      /// Get the list of ODBC datasources
      /// </summary>
      /// <returns></returns>
      public static List<OdbcDatasource> GetList()
      {
         List<OdbcDatasource> items = new List<OdbcDatasource>();

         IntPtr EnvHandle = IntPtr.Zero;
         // -1 is SQL_ERROR; if allocation fails, the list comes back empty.
         if (SQLAllocEnv(ref EnvHandle) != -1)
         {
            int ReturnCode;
            StringBuilder DatasourceName = new StringBuilder(1024);
            StringBuilder Description = new StringBuilder(1024);
            int NameLength = 0;
            int DescriptionLength = 0;
            // 32 is the ODBC direction for the first system DSN, which leaves out user DSNs; 1
            // then fetches the next entry.
            ushort SQL_FETCH_FIRST_SYSTEM = 32;
            ReturnCode = SQLDataSources(EnvHandle, SQL_FETCH_FIRST_SYSTEM, DatasourceName, DatasourceName.Capacity, ref NameLength, Description, Description.Capacity, ref DescriptionLength);
            // Only 0 (SQL_SUCCESS) continues; SQL_NO_DATA after the last source ends the loop, and
            // so does any other code, including success with info.
            while (ReturnCode == 0)
            {
               // Both properties get the DSN name; the description is not kept.
               items.Add(new OdbcDatasource() { Name = DatasourceName.ToString(), ServerName = DatasourceName.ToString() });
               ushort SQL_FETCH_NEXT = 1;
               ReturnCode = SQLDataSources(EnvHandle, SQL_FETCH_NEXT, DatasourceName, DatasourceName.Capacity, ref NameLength, Description, Description.Capacity, ref DescriptionLength);
            }
         }

         return items;
      }

      /// <summary>
      /// Returning Name makes any text display of an item show the DSN name.
      /// </summary>
      public override string ToString()
      {
         return Name;
      }

   }
}
