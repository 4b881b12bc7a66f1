using System;
using System.IO;
using System.Windows.Forms;

namespace Mimera.Htpd.Gui {
    /// <summary>
    /// Logger class to save unhandled UI exceptions to the user profile.
    /// </summary>
    public static class Logger {
        /// <summary>
        /// Will write a log entry to a local directory with information about the exception.
        /// </summary>
        /// <param name="exception">The exception to log data from.</param>
        public static void LogException(Exception exception) {
            // The folder sits under the user's Documents, so each Windows user keeps a separate
            // log.
            string logDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\Mimera\Assist";

            // CreateDirectory also builds missing parent folders, so the nested path is made in
            // one call.
            if (!Directory.Exists(logDir)) {
                Directory.CreateDirectory(logDir);
            }

            // The true argument appends, so the log keeps every earlier entry and grows without
            // limit.
            using (StreamWriter file = new StreamWriter(logDir + @"\Assist error.log", true)) {
                file.WriteLine(Application.ProductName + " version " + Application.ProductVersion);
                file.WriteLine(System.DateTime.Now.ToString());
                file.WriteLine(exception.Message);
                file.WriteLine(exception.StackTrace);
                file.WriteLine();
                // Only one level of inner exception is written; deeper nested causes are dropped.
                if (exception.InnerException != null) {
                    file.WriteLine("Inner Exception:");
                    file.WriteLine(exception.InnerException.Message);
                    file.WriteLine(exception.InnerException.StackTrace);
                    file.WriteLine();
                }
                file.WriteLine("--------------------------");
                file.WriteLine();
            }
        }
    }
}
