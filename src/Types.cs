/*
 * Lists the types used for the four kinds of foreign items: the OIO create types, their structure
 * types, and a TypeConverter closed over each OIO type. All three lists name the kinds in the same
 * order, so the same position refers to the same kind in each.
 */
using System;
using System.Collections.Generic;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro
{
    class Types
    {
        internal static IEnumerable<Type> GetOioTypes()
        {
            // A new array is built on every call.
            return new[]
            {
                typeof (UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelseUdenlandskEjendomAngivelseOpretRet),
                typeof (UdenlandskLoenStrukturTypeUdenlandskLoenOpretRet),
                typeof (UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomstUdenlandskAktieindkomstOpretRet),
                typeof (UdenlandskRentefradragStrukturTypeUdenlandskRentefradragUdenlandskRentefradragOpretRet) 
            };
        }

        internal static IEnumerable<Type> GetUdlandStructureTypes()
        {
            return new[]
            {
                typeof (UdenlandskEjendomStrukturType),
                typeof (UdenlandskLoenStrukturType),
                typeof (UdenlandskAktieindkomstStrukturType),
                typeof (UdenlandskRentefradragStrukturType) 
            };
        }

        internal static IEnumerable<Type> GetTypeConverterImplementors()
        {
            // An iterator, unlike the arrays above: the types are produced lazily and again on
            // each enumeration.
            yield return typeof(
                TypeConverter<UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelseUdenlandskEjendomAngivelseOpretRet>);
            yield return typeof(TypeConverter<UdenlandskLoenStrukturTypeUdenlandskLoenOpretRet>);
            yield return typeof(
                TypeConverter<
                    UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomstUdenlandskAktieindkomstOpretRet>);
            yield return typeof(
                TypeConverter<UdenlandskRentefradragStrukturTypeUdenlandskRentefradragUdenlandskRentefradragOpretRet>);
        }
    }
}
