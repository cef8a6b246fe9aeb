namespace Dk.Zentevia.Tax.SAPro.Client
{
    /// <summary>
    /// Fetches R75 control data.
    /// </summary>
    internal interface IR75Client
    {
        /// <summary>Hent en rapport ud.</summary>
        /// <param name="cvrSe">CvrSeNummer.: Brug IProduktion.CvrSeNummer eller tom tekst til selvmelder.</param>
        /// <returns>XML antwort Strukturedata</returns>
        IR75ResponseData HentR75(string cvrSe);
    }
}
