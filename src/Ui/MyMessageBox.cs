/*
 * Wraps MessageBox.Show so every message is first logged at Error level and its caption carries
 * the assembly version.
 */
using System;
using System.Reflection;
using System.Windows;
using log4net;

namespace Dk.Zentevia.Tax.SAPro
{
    class MyMessageBox
    {
        static readonly ILog Log = LogManager.GetLogger("MyMessageBox");

        static string SaProVersion => "version: " + Assembly.GetExecutingAssembly().GetName().Version;

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            Log.Error("Message.Show: " + text);
            // The caption gets the version text appended in parentheses after a space.
            return MessageBox.Show(text, caption + " (" + SaProVersion+")", buttons, icon);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton buttons)
        {
            Log.Error("Message.Show: " + text);
            return MessageBox.Show(text, caption + " (" + SaProVersion + ")", buttons);
        }

        public static MessageBoxResult Show(string text)
        {
            Log.Error("Message.Show: " + text);
            // With no caption argument, the version text alone becomes the caption.
            return MessageBox.Show(text, SaProVersion);
        }
    }
}
