/*
 * Keeps the last used certificate as a string value under a per-user registry key.
 */
namespace Dk.Zentevia.Tax.Common.Registry
{
    public interface IRegistry
    {
        string LastUsedCertificate { get; set; }
    }

    /// <summary>
    /// The per-user registry key HKEY_CURRENT_USER\Software\Zentevia\SAPro.
    /// </summary>
    public class Registry : IRegistry
    {
        private const string KeyPath = @"Software\Zentevia\SAPro";

        public string LastUsedCertificate
        {
            get
            {
                // OpenSubKey gives null when the key was never created, so the getter then returns
                // null; a stored value of another type also reads as null.
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(KeyPath))
                    return key?.GetValue(nameof(LastUsedCertificate)) as string;
            }
            set
            {
                // CreateSubKey opens the key, or creates it if it is missing, so the first write
                // works too.
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(KeyPath))
                    key.SetValue(nameof(LastUsedCertificate), value);
            }
        }
    }
}
