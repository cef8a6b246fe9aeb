/*
 * Shows a debug message box only when the application property "testmsg" equals "yes".
 */
using System.Windows;

namespace Dk.Zentevia.Tax.SAPro
{
	internal class Mess
	{
		public static void DebugShow(string str)
		{
			// The first test stops the second ToString call from running on a missing property.
			if ((Application.Current.Properties["testmsg"]?.ToString() ?? "") != ""
				&& Application.Current.Properties["testmsg"].ToString() == "yes"
				)
				MyMessageBox.Show(str);

		}
	}
}
