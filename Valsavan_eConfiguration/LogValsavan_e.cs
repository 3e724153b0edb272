using System;
using System.IO;

namespace Valsavan_eConfiguration
{
   /// <summary>
   /// Appends every entry, with date and time, to Valsavan-e.log in the program's folder.
   /// </summary>
   public class LogValsavan_e
   {
      private static readonly LogValsavan_e _instance = new LogValsavan_e();
      public static LogValsavan_e Instance
      {
         get { return _instance; }
      }

      public string LogFile
      {
         get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Valsavan-e.log"); }
      }

      private LogValsavan_e()
      {
      }

      public void Write(string waar, string bericht)
      {
         File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + bericht + Environment.NewLine + waar + Environment.NewLine);
      }
   }
}
