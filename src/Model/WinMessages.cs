/*
 * Shows error, info, warning and yes/no message boxes through MyMessageBox and builds the text of
 * the post-submission prompt. The public overloads add a default caption where none is given and
 * funnel into one private Show that sets the buttons and icon. Errors use OK with the Error icon,
 * info uses OK with Information, and warnings use OK with Exclamation. Only the yes/no dialog and
 * the single-argument Show call MyMessageBox directly.
 */
using System.Collections.Generic;
using System.Windows;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Properties;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class WinMessages: IWinMessages
    {
        public MessageBoxResult ShowIndberetError(string text)
        {
            return ShowError(text, Resources.strResponsFromWS);
        }

        public MessageBoxResult ShowError(string text, string caption)
        {
            return DoShowError(text, caption);
        }

        public MessageBoxResult ShowR75Error(string text)
        {
            return ShowError(text, "Svar fra R75 service");
        }

        public MessageBoxResult ShowError(string text)
        {
            return ShowError(text, "SaPro-fejl");
        }

        public MessageBoxResult ShowInfo(string text, string caption)
        {
            return DoShowInfo(text, caption);
        }

        public MessageBoxResult ShowInfo(string text)
        {
            return ShowInfo(text, "SaPro");
        }

        public MessageBoxResult ShowWarning(string text, string caption)
        {
            return Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public MessageBoxResult Show(string text)
        {
            return MyMessageBox.Show(text);
        }

        public MessageBoxResult ShowYesNoDialog(string text, string caption)
        {
            // Uses Yes and No buttons with the Asterisk icon, so the caller has to compare the
            // result with MessageBoxResult.Yes or No.
            return MyMessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
        }

        private static MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return MyMessageBox.Show(text, caption, buttons, icon);
        }

        private MessageBoxResult DoShowError(string text, string caption)
        {
            return Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private MessageBoxResult DoShowInfo(string text, string caption)
        {
            return Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Yields two or three lines: the PDF path, then the authorisation expiry only when a date
        /// is present, then the question. In the dd/MM/yyyy format the slash becomes the current
        /// culture's date separator.
        /// </summary>
        internal static IEnumerable<string> BuildMessage(IResponseData responseData)
        {
            yield return
                $"PDF-fil med årsopgørelsen er nu dannet ({responseData.PdfFilePath})";
            if (responseData.IndberetterautorisationUdloebDato.HasValue)
                yield return
                    $"( autorisation til indberetning udløber: {responseData.IndberetterautorisationUdloebDato:dd/MM/yyyy} )";
            yield return
                "Vis PDF-filen fra Skat?";
        }
    }
    
}
