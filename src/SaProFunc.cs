/*
 * Checks whether a file exists. When it does not, it logs the path as an error and shows a
 * blocking message box before returning false.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using log4net;

namespace Dk.Zentevia.Tax.SAPro
{
    public static class SaProFunc
    {
        public static Boolean CheckFileExists(String filename)
        {
            var fileExists = File.Exists(filename);

            if (!fileExists)
            {
                var error = "Følgende fil blev ikke fundet: " + filename;
                Log.Error(error);
                MyMessageBox.Show(error, "Manglende programfil", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return fileExists;
        }

        /// <summary>
        /// The logger is named after SaProFunc, the declaring type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
