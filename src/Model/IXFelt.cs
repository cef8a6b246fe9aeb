/*
 * Declares one felt entry of the IXData hierarchy, held mostly as strings. AsOioTypeEnum returns
 * an OioTypeEnum and AsVisibilityEnum returns a FeltEnum. SAProReporting is the only bool.
 */
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IXFelt
    {
        string Id { get; }
        string FeltNr { get; }
        string Rubrik { get; }
        string Tekst { get; }
        string OIOType { get;}
        OioTypeEnum AsOioTypeEnum();
        string OIONavn { get; }
        FeltEnum AsVisibilityEnum();
        string NovaId { get; }
        string R75Id { get; }
        string Show { get; }
        bool SAProReporting { get; }
    }
}
