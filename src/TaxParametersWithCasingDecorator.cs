/*
 * Wraps another ITaxParameters and adjusts the casing of its date format, passing ResponseFilePath
 * through unchanged.
 */
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class TaxParametersWithCasingDecorator : ITaxParameters
    {
        private readonly ITaxParameters _decoratee;

        public TaxParametersWithCasingDecorator(ITaxParameters decoratee)
        {
            _decoratee = decoratee ?? throw new System.ArgumentNullException(nameof(decoratee));
        }

        /// <summary>
        /// Upper Y and D become lowercase and lowercase m becomes M, so "DD-mm-YYYY" yields
        /// "dd-MM-yyyy". A null format stays null.
        /// </summary>
        public string DateFormat => _decoratee.DateFormat
            ?.Replace("Y", "y")
            .Replace("D", "d")
            .Replace("m", "M");

        public string ResponseFilePath => _decoratee.ResponseFilePath;
    }
}
