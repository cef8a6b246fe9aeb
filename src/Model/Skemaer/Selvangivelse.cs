using System;
using System.Collections.Generic;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Properties;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    /// <summary>
    /// The tax return: the skemaer of the group "Danske indkomster og fradrag". It has no fields
    /// of its own.
    /// </summary>
    internal class Selvangivelse : Skema
    {
        private readonly List<SelvangivelseSkema> _skemas = new List<SelvangivelseSkema>();

        public IEnumerable<SelvangivelseSkema> Skemas => _skemas;

        public void AddSkema(SelvangivelseSkema skema)
        {
            _skemas.Add(skema ?? throw new ArgumentNullException(nameof(skema)));
        }

        public override Felt GetSkatIdFeltOrNull()
        {
            return null;
        }

        public override void ApplyIndberet()
        {
            _skemas.ForEach(x => x.ApplyIndberet());
        }

        /// <summary>
        /// The feltlåste fields (FeltNummer list of resource strFeltlaastefelter, ';' or ','
        /// separated) cannot be reported electronically.
        /// </summary>
        public void SetFeltlaastFelter()
        {
            var feltNumre = (Resources.strFeltlaastefelter ?? "").Split(new[] { Const.SemiColon, ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim());
            foreach (var felt in _skemas.SelectMany(x => x.Felter).Where(x => feltNumre.Contains(x.FeltNummer)))
            {
                felt.Note = Const.FeltLockedNoteText;
                felt.Laast = true;
                felt.Indberet = false;
            }
        }

        /// <summary>
        /// Limited tax liability: the skema "Begrænset skattepligt" holds a value.
        /// </summary>
        public bool BegraensetSkattepligtig()
        {
            return _skemas.Where(x => x.Name == Const.BegraensetSkattepligt).SelectMany(x => x.Felter).Any(x => !FeltRules.IsEmpty(x));
        }
    }
}
