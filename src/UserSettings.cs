/*
 * Stores a CVR value and a certificate thumbprint in a small XML file. Factory creates an instance
 * and loads the file, starting from a document holding only an empty UserSettings root when the
 * file does not exist. Save writes both values back, adding any missing elements and creating the
 * target directory first.
 */
using System.IO;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class UserSettings
    {
        private string _fileName;
        private XDocument _doc;

        public string CVR { get; set; }
        public string CertificateThumbprint { get; set; }

        private UserSettings()
        { }

        private void Load(string fileName)
        {
            _fileName = fileName;
            if (File.Exists(fileName))
                _doc = XDocument.Load(fileName);
            else
                _doc = XDocument.Parse("<?xml version=\"1.0\" encoding=\"utf8-1\"?><UserSettings />");

            // With the fallback document the root has no children, so CVR and
            // CertificateThumbprint stay null until assigned.
            var ele = _doc.Element("UserSettings");
            if (ele != null)
            {
                // Each value is read only when its element exists, and an absent element leaves
                // the property at null.
                if (ele.Element("CVR") != null) CVR = ele.Element("CVR").Value;
                if (ele.Element("CertificateThumbprint") != null) CertificateThumbprint = ele.Element("CertificateThumbprint").Value;
            }
        }

        public void Save()
        {
            var userSettings = _doc.Element("UserSettings");
            if (userSettings == null)
            {
                userSettings = new XElement("UserSettings");
                _doc.Add(userSettings);
            }

            // CVR
            var cvrElement = userSettings.Element("CVR");
            if (cvrElement == null)
            {
                cvrElement = new XElement("CVR");
                userSettings.Add(cvrElement);
            }
            // XElement.Value cannot be set to null, so CVR, like CertificateThumbprint below, must
            // hold a value before Save runs.
            cvrElement.Value = CVR;

            // Thumbprint
            var thumbprintElement = userSettings.Element("CertificateThumbprint");
            if (thumbprintElement == null)
            {
                thumbprintElement = new XElement("CertificateThumbprint");
                userSettings.Add(thumbprintElement);
            }
            thumbprintElement.Value = CertificateThumbprint;

            // Creates the parent folder so that saving to a new location succeeds, and leaves an
            // existing folder as it is.
            Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
            _doc.Save(_fileName);
        }

        public static UserSettings Factory(string fileName)
        {
            // A null or empty fileName yields null instead of an instance, so callers must check
            // the result before use.
            if (string.IsNullOrEmpty(fileName))
                return null;

            var instance = new UserSettings();
            instance.Load(fileName);
            return instance;
        }
    }
}
