/*
 * Loads database settings once, when the type is first used, from a per-user registry key: the SQL
 * switch, the database folder and a connection string. The constructor then derives a copy of that
 * string with its provider segment cut out. If the string names a password but not integrated
 * security, a modal dialog asks for it during that first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Valsavan_eConfiguration
{
   public class Valsavan_eSettings
   {
      private static bool _useSQL;
      public static bool SQL
      {
         get { return _useSQL; }
         set { _useSQL = value; }
      }

      private static string _databasePath;
      public static string DatabasePath
      {
         get { return _databasePath; }
         private set { _databasePath = value;}
      }

      private static string _connectionStringSQL;
      public static string ConnectionStringSQL
      {
         get { return _connectionStringSQL; }
         private set { _connectionStringSQL = value; }
      }

      private static string _connectionStringSQLNoProvider;
      public static string ConnectionStringSQLNoProvider
      {
         get { return _connectionStringSQLNoProvider; }
         private set { _connectionStringSQLNoProvider = value; }
      }

      static Valsavan_eSettings()
      {
         try
         {
            string dbpath;
            string d = AppDomain.CurrentDomain.BaseDirectory;

            using RegistryKey myKey = Registry.CurrentUser.OpenSubKey(@"Software\VB and VBA Program Settings\Valsavan-e\Database");
            string sqlstring = myKey.GetValue("SQL").ToString();
            SQL = true;
            // Any stored value other than "0", such as "1" or "", turns SQL on.
            if (sqlstring == "0") SQL = false;

            dbpath = myKey.GetValue("Path").ToString();
            // An empty Path keeps the application's base directory as the database folder.
            if (dbpath != "") d = dbpath;
            DatabasePath = d;

            ConnectionStringSQL = GetFullConnectionString(myKey.GetValue("ConnectionSQL").ToString());
            // This must follow the line above, because it reads ConnectionStringSQL.
            ConnectionStringSQLNoProvider = GetConnectionStringNoProvider();
         }
         catch (Exception ex)
         {
            Console.WriteLine(ex.Message);
            // A missing key or value turns SQL off and, unless a path was read, sets this default
            // folder; both connection strings stay null.
            SQL = false;
            DatabasePath = DatabasePath ?? "C:\\Valsavan-e";
         }
      }

      /// <summary>
      /// Returns conn unchanged unless it mentions PWD or PASSWORD without INTEGRATED SECURITY (any
      /// case); then the typed password is appended as "PWD=…;" directly after the stored text.
      /// </summary>
      private static string GetFullConnectionString(string conn)
      {
         string returnConn = conn;

         string connUpper = conn.ToUpper();

         bool usesPassword = false;
         if (!connUpper.Contains("INTEGRATED SECURITY")) //pwd
         {
            if (connUpper.Contains("PWD")) usesPassword = true;
            if (connUpper.Contains("PASSWORD")) usesPassword = true;
            if (usesPassword)
            {
               PasswordForm wwdlg = new PasswordForm();
               wwdlg.ShowDialog();
               returnConn = returnConn + "PWD=" + wwdlg.wachtwoord + ";";
            }
         }
         return returnConn;
      }

      /// <summary>
      /// Removes the first PROVIDER segment, matched case-insensitively, through its ';'. For
      /// example, "Provider=SQLOLEDB;Data Source=x;" gives index 0 and laatste 17, so 18 characters
      /// go, leaving "Data Source=x;".
      /// </summary>
      private static string GetConnectionStringNoProvider()
      {
         string retConn = ConnectionStringSQL;
         string connectionWithoutProvider = retConn;
         string connUpper = retConn.ToUpper();
         if (connUpper.Contains("PROVIDER"))
         {
            int index = connUpper.IndexOf("PROVIDER");
               int laatste = connUpper.IndexOf(";", index);
               // With no ';' after PROVIDER, the removal runs to the end of the string.
               if (laatste < 0) laatste = connUpper.Length - 1;
               if (index != laatste)
               {
                  string providerData = retConn.Substring(index, (laatste - index) + 1);
                  connectionWithoutProvider = retConn.Remove(index, providerData.Length);
               }
         }
         return connectionWithoutProvider;
      }
   }
}
