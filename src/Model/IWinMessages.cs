/*
 * Declares WPF message box calls. Each returns the MessageBoxResult of the user's choice, so
 * callers can branch on it, for example on MessageBoxResult.Yes from ShowYesNoDialog. There are
 * variants for errors, warnings and information, and some take a caption.
 */
using System.Windows;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IWinMessages
    {
        MessageBoxResult ShowR75Error(string text);
        MessageBoxResult ShowError(string text);
        MessageBoxResult ShowError(string text, string caption);
        MessageBoxResult ShowWarning(string text, string caption);
        MessageBoxResult ShowInfo(string text);
        MessageBoxResult ShowInfo(string text, string caption);
        MessageBoxResult ShowIndberetError(string text);
        MessageBoxResult Show(string text);
        MessageBoxResult ShowYesNoDialog(string text, string caption);
    }
}
