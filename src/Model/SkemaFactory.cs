/*
 * Creates the schema model objects. Every Create method returns a new default-constructed instance
 * on each call and does not record it anywhere. The taxpayer data, by contrast, is built once on
 * first request and cached for this factory's lifetime. It gets a fresh Selvangivelse and the CPR
 * taken from the "cpr" command-line argument. Attaching created schemas to the taxpayer data is
 * left to the caller, through the Add methods of ISkatteyderData.
 */
using System.Diagnostics.CodeAnalysis;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{

    /// <summary>
    /// Factory for creating skemaer
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline",
        Justification = "Care has been taken")]
    internal interface ISkemaFactory
    {
        /// <summary>
        /// Get an ISkatteyderData
        /// </summary>
        /// <returns>The ISkatteyderData, created on first use</returns>
        ISkatteyderData GetOrCreateSkatteyderData();
        /// <summary>
        /// Create an Ejendom
        /// </summary>
        Ejendom CreateEjendom();
        /// <summary>
        /// Create an EjendomBeliggendeIUdlandet
        /// </summary>
        EjendomBeliggendeIUdlandet CreateEjendomBeliggendeIUdlandet();

        /// <summary>
        /// Create a Virksomhed
        /// </summary>
        Virksomhed CreateVirksomhed();
        /// <summary>
        /// Create a Renteudgift
        /// </summary>
        Renteudgift CreateRenteudgift();
        /// <summary>
        /// Create a Servicefradrag
        /// </summary>
        Servicefradrag CreateServicefradrag();
        /// <summary>
        /// Create an Underholdsbidrag
        /// </summary>
        Underholdsbidrag CreateUnderholdsbidrag();
        /// <summary>
        /// Create a UdenlandskLoen
        /// </summary>
        UdenlandskLoen CreateUdenlandskLoen();
        /// <summary>
        /// Create a UdenlandskIndkomstFradrag
        /// </summary>
        UdenlandskIndkomstFradrag CreateUdenlandskIndkomstFradrag();
        /// <summary>
        /// Create a UdenlandskVirksomhed
        /// </summary>
        UdenlandskVirksomhed CreateUdenlandskVirksomhed();
        /// <summary>
        /// Create an AktieOgInvesteringsbevis
        /// </summary>
        AktieOgInvesteringsbevis CreateAktieOgInvesteringsbevis();
        /// <summary>
        /// Create a RenterOgFormue
        /// </summary>
        RenterOgFormue CreateRenterOgFormue();
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Class is a Factory Class")]
    internal class SkemaFactory : ISkemaFactory
    {
        /// <summary>
        /// The arguments are read only when the taxpayer data is first created.
        /// </summary>
        private readonly ICommandlineArgs _args;
        /// <summary>
        /// This stays null until the first GetOrCreateSkatteyderData call, then holds the single
        /// instance this factory returns.
        /// </summary>
        private ISkatteyderData _skatteyderData;

        public SkemaFactory(ICommandlineArgs args)
        {
            _args = args ?? throw new System.ArgumentNullException(nameof(args));
        }
        public ISkatteyderData GetOrCreateSkatteyderData()
        {
            // The first call creates and stores the instance, and every later call returns that
            // same instance. Argument changes made after the first call are therefore never seen.
            return _skatteyderData ?? (_skatteyderData = DoCreateSkatteyderData(_args));
        }

        /// <summary>
        /// The new instance is not added to the taxpayer data; callers must pass it to the matching
        /// Add method.
        /// </summary>
        public Ejendom CreateEjendom()
        {
            return new Ejendom();
        }

        public EjendomBeliggendeIUdlandet CreateEjendomBeliggendeIUdlandet()
        {
            return new EjendomBeliggendeIUdlandet();
        }
        public Virksomhed CreateVirksomhed()
        {
            return new Virksomhed();
        }

        public Renteudgift CreateRenteudgift()
        {
            return new Renteudgift();
        }
        public Servicefradrag CreateServicefradrag()
        {
            return new Servicefradrag();
        }

        public Underholdsbidrag CreateUnderholdsbidrag()
        {
            return new Underholdsbidrag();
        }

        public UdenlandskLoen CreateUdenlandskLoen()
        {
            return new UdenlandskLoen();
        }

        public UdenlandskIndkomstFradrag CreateUdenlandskIndkomstFradrag()
        {
            return new UdenlandskIndkomstFradrag();
        }
        public UdenlandskVirksomhed CreateUdenlandskVirksomhed()
        {
            return new UdenlandskVirksomhed();
        }

        public AktieOgInvesteringsbevis CreateAktieOgInvesteringsbevis()
        {
            return new AktieOgInvesteringsbevis();
        }
        public RenterOgFormue CreateRenterOgFormue()
        {
            return new RenterOgFormue();
        }

        private static ISkatteyderData DoCreateSkatteyderData(ICommandlineArgs args)
        {
            // The CPR is assigned by the object initializer after the constructor has received the
            // Selvangivelse.
            return new SkatteyderData(CreateSelvangivelse()) { CPR = args["cpr"] };
        }

        private static Selvangivelse CreateSelvangivelse()
        {
            return new Selvangivelse();
        }
    }
}
