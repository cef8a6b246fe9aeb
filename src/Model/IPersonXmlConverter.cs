namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// The methods in this module was auto converted in the vb.net to c# converter
    /// </summary>
    internal interface IPersonXmlConverter
    {
        /// <summary>
        /// Checks whether the lines hold the serializable format.
        /// </summary>
        bool IsSerializeableType(string[] lines);
        /// <summary>
        /// Converts the lines to the other XML format.
        /// </summary>
        string[] SwitchXmlType(string[] lines);
    }
}
