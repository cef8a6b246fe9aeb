/*
 * Collects the application's settings from three sources behind one object. File-based values come
 * from ZenteviaSettings, display options and CVRSE come from Settings.Default, and the last used
 * certificate comes from the registry. The object also supplies the fixed list of entries that may
 * appear more than once. Save writes only Settings.Default, while the certificate setter writes
 * straight to the registry.
 */
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.Common.Registry;
using Dk.Zentevia.Tax.SAPro.Properties;
using System;
using System.Collections.Generic;


namespace Dk.Zentevia.Tax.SAPro
{
    class SettingsAdapter : ISettingsAdapter, IRegistry, IZenteviaSettings
    {
        const string FromApp = "SkatNova";
        readonly ICommandlineArgs _args;
        readonly IRegistry _registry;
        readonly ISaProApp _saProApp;
        readonly Settings _settings;
        readonly IZenteviaSettings _zenteviaSettings;

        /// <summary>
        /// One entry per line. Trim removes the line break the verbatim literal starts with and the
        /// one before its closing quote, so no empty entry is left at either end.
        /// </summary>
        internal static readonly string DuplicateEntryList =
            @"
INPUTUDLINDK:#.1:LandSA
INPUTUDLINDK:#.1:PerioFra
INPUTUDLINDK:#.1:PerioTil
INPUTUDLINDK:#.1:LL33AJa
INPUTUDLINDK:#.1:PrivatArbejdsgiver
INPUTUDLINDK:#.1:OffentligArbejdsgiver
INPUTUDLINDK:#.1:DKArbejdsgiver
INPUTUDLINDK:#.1:UdlArbejdsgiver
INPUTUDLINDK:#.1:HjemmeHoerende
INPUTUDLINDK:#.1:FastDriftssted
INPUTUDLINDK:#.1:DKSocSikretJa
INPUTUDLINDK:#.1:ArbejdsudlejetJa
INPUTUDLINDK:#.1:Rb411
INPUTUDLINDK:#.1:BetaltSkatPICreditLand
INPUTUDLINDK:#.1:BetaltSkatPIPgr33Land
INPUTUDLINDK:#.1:Rb440
INPUTUDLINDK:#.1:Rb441
INPUTUDLINDK:#.5:Rb442sum
INPUTUDLINDK:#.5:Rb446sum
EJENDOMMEINPUT:#.1:EjendomsNr
EJENDOMMEINPUT:#.1:Adresse1
EJENDOMMEINPUT:#.1:LandKode
EJENDOMMEINPUT:#.1:Dansk
EJENDOMMEINPUT:#.1:RegHosToldSkatOK
EJENDOMMEINPUT:#.1:EjdBerGrlAktuel
EJENDOMMEINPUT:#.1:EjdBerGrl2002
EJENDOMMEINPUT:#.1:EjdBerGrl2001
EJENDOMMEINPUT:#.1:EjerAndel_#
EJENDOMMEINPUT:#.1:AnskF0798
EJENDOMMEINPUT:#.1:iEjendomstype
EJENDOMMEINPUT:#.1:Overtaget
EJENDOMMEINPUT:#.1:iOvertagetDato
EJENDOMMEINPUT:#.1:iIndFlytDato
EJENDOMMEINPUT:#.1:iIndFlytEfterIndkomstAar
EJENDOMMEINPUT:#.1:Afstaaet
EJENDOMMEINPUT:#.1:iAfstaaetDato
EJENDOMMEINPUT:#.1:iUdFlytDato
EJENDOMMEINPUT:#.1:iEjdSamletVrdAktuel
EJENDOMMEINPUT:#.1:iEjdSamletVrd2002
EJENDOMMEINPUT:#.1:iEjdSamletVrd2001
EJENDOMMEINPUT:#.1:SelectUbeboelig
EJENDOMMEINPUT:#.1:UbeboeligDage
EJENDOMMEINPUT:#.1:DelvisUdlejetDage
EJENDOMMEINPUT:#.1:SelectUdlejetOrFleraarigUdleje
EJENDOMMEINPUT:#.1:DelvisUdlejetAndel
EJENDOMMEINPUT:#.1:HelUdlejetDage
EJENDOMMEINPUT:#.1:SelectErhvervsMs
EJENDOMMEINPUT:#.1:DelvisErhvsmAndel
EJENDOMMEINPUT:#.1:DelvisErhvsmDage
EJENDOMMEINPUT:#.1:ErhUdlejetDage
EJENDOMMEINPUT:#.1:EjdSkatUdl
EJENDOMMEINPUT:#.1:KapitalIndkomst_#
EJENDOMMEINPUT:#.1:BetaltSkatVedrKapIndk_#
EJENDOMMEINPUT:#.1:Felt672_#
EJENDOMMEINPUT:#.1:Felt673_#
EJENDOMMEINPUT:#.1:Felt674_#
INPUTUDLINDK:#,Attr:IsoKode
EJENDOMMEINPUT:#.1:EjdUUIDNova
"
                    .Trim();

        /// <summary>
        /// Each dependency throws ArgumentNullException with its parameter name when null. The
        /// file-based settings are created here over a new FileSystem rather than passed in.
        /// </summary>
        public SettingsAdapter(ICommandlineArgs args, IRegistry registry, ISaProApp saProApp)
        {
            _args = args ?? throw new ArgumentNullException("args");
            _registry = registry ?? throw new ArgumentNullException("registry");
            _saProApp = saProApp ?? throw new ArgumentNullException("saProApp");
            _zenteviaSettings = new ZenteviaSettings(new FileSystem());
            _settings = Settings.Default;
        }

        public string FilterCertificatesByNotContainingInIssuer => _zenteviaSettings.FilterCertificatesByNotContainingInIssuer;

        /// <summary>
        /// Splits the list on Environment.NewLine and skips empty pieces. Every read builds a new
        /// array.
        /// </summary>
        public IEnumerable<string> AllowedDuplicateEntries
        {
            get { return DuplicateEntryList.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries); }
        }

        public string LoadR75FromFilePath => _zenteviaSettings.LoadR75FromFilePath;

        public bool DoNotIndberet => _zenteviaSettings.DoNotIndberet;

        public bool DoNotInvokeR75Backend => _zenteviaSettings.DoNotInvokeR75Backend;

        /// <summary>
        /// Read from and written to Settings.Default. A change is stored only when Save runs.
        /// </summary>
        public string CVRSE
        {
            get { return _settings.CVRSE; }
            set { _settings.CVRSE = value; }
        }

        /// <summary>
        /// Kept in the registry through the injected IRegistry, so Save does not touch it.
        /// </summary>
        public string LastUsedCertificate
        {
            get { return _registry.LastUsedCertificate; }
            set { _registry.LastUsedCertificate = value; }
        }

        public bool ShowFortryktBeloeb => _settings.ShowFortryktBeloeb;

        public bool ShowOplystBeloeb => _settings.ShowOplystBeloeb;

        public string LogFileViewerPath => _zenteviaSettings.LogFileViewerPath;

        /// <summary>
        /// The file-based values are exposed here as getters only, so this has nothing to write for
        /// them.
        /// </summary>
        public void Save()
        {
            _settings.Save();
        }
    }
}
