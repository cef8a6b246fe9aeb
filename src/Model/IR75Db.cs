using System.Collections.Generic;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    interface IR75Db
    {
        /// <summary>
        /// Antager, der er <RAPPORT_OPLYSNING>-elementer,
        /// der beskriver skemaer
        /// hver skema har <RAPPORT_FELT>-elementer..
        /// </summary>
        IEnumerable<XElement> RapportOplysninger { get; }

        /// <summary>
        /// Returns a search result together with the value, which is empty when nothing is found.
        /// </summary>
        System.Tuple<R75Db.SearchResultEnum, string> ValueOrEmpty(IR75Query query);
        /// <summary>
        /// WithData and FilteredByEntityId return an IR75Db.
        /// </summary>
        IR75Db WithData(XElement data);
        IR75Db FilteredByEntityId(string uid);
    }
}
