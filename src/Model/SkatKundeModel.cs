using System;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// The taxpayer of this run: CPR and income year from the arguments, and the taxpayer data.
    /// </summary>
    internal class SkatKundeModel : ISkatKundeModel
    {
        private readonly ICommandlineArgs _args;
        private readonly ISaProData _saProData;

        public SkatKundeModel(ICommandlineArgs args, ISaProData saProData)
        {
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _saProData = saProData ?? throw new ArgumentNullException(nameof(saProData));
        }

        public string Cpr => _args[Const.ParamCpr];
        public string Aar => _args[Const.ParamAar];
        public ISkatteyderData Skatteyder => _saProData.SkatteyderData;
    }
}
