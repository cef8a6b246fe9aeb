/*
 * A log4net pattern converter that writes the absolute path of a fixed two-level subfolder of the
 * user's local application data, so a log file pattern can place files under it.
 */
using System;
using System.IO;

using log4net.Util;

namespace Dk.Zentevia.Tax.SAPro
{
    public class SpecialTempFolderPatternConverter : PatternConverter
    {
        protected override void Convert(TextWriter writer, object state)
        {
            var rootPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            rootPath = Path.Combine(rootPath, @"Northwind Software");
            rootPath = Path.Combine(rootPath, "SAPro");
            rootPath = Path.GetFullPath(rootPath);
            writer.Write(rootPath);
        }
    }
}
