/*
 * Wraps one Felt for binding: most properties forward to it read-only, Comment writes straight
 * through, and Indberet is buffered in _indberet. PropertyChanged is raised only for Indberet and
 * Comment, so changes made to the Felt directly do not refresh the row. The buffer is loaded from
 * the field at construction and by SetIndberetDefault, and it is copied back only by
 * SetIndberetAccordingToUserSelection, so a choice that is never applied does not reach the model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// A field row of the windows. The user's report choice is kept here until
    /// SetIndberetAccordingToUserSelection writes it to the field; the comment goes straight to
    /// the field.
    /// </summary>
    internal class FeltVm : IFeltVm
    {
        private readonly Felt _felt;
        private bool _indberet;

        public FeltVm(Felt felt)
        {
            _felt = felt ?? throw new ArgumentNullException(nameof(felt));
            _indberet = felt.Indberet;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Uid => _felt.Uid;
        public string ParentId => _felt.ParentId;
        public string FeltNummer => _felt.FeltNummer;
        public string AktuelVaerdiHosSkat => _felt.AktuelVaerdiHosSkat;
        public string VisibleFeltNummer => _felt.VisibleFeltNummer;
        public string RubrikNummer => _felt.RubrikNummer;
        public string Tekst => _felt.Tekst;
        public string SidsteAar => _felt.SidsteAar;
        public string FortryktBeloeb => _felt.FortryktBeloeb;
        public string OplystBeloeb => _felt.OplystBeloeb;
        public string Rettet => _felt.Rettet;
        public bool InDataXml => _felt.InDataXml;
        public bool InSaProWebservice => _felt.InSaProWebservice;
        public string Difference => _felt.Difference;
        public OioTypeEnum OioType => _felt.OioType;
        public FeltEnum State => _felt.State;
        public string Note => _felt.Note;
        public string Xml => _felt.Xml;
        public bool IsOpenForEditing => _felt.IsOpenForEditing;
        /// <summary>
        /// Only a field with a non-blank NovaId can be jumped to; JumpToFeltInNovaCommand checks
        /// this before writing anything.
        /// </summary>
        public bool CanJump => !string.IsNullOrWhiteSpace(_felt.NovaId);

        /// <summary>
        /// A field not open for editing keeps its choice.
        /// </summary>
        public bool Indberet
        {
            get { return _indberet; }
            set
            {
                // Setting the current value again raises no PropertyChanged.
                if (!IsOpenForEditing || value == _indberet) return;
                _indberet = value;
                OnPropertyChanged(nameof(Indberet));
            }
        }

        public string Comment
        {
            get { return _felt.Comment; }
            set
            {
                // Comment is neither compared nor buffered: every set, even to the same text,
                // writes the field and raises PropertyChanged.
                _felt.Comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        public bool IsEditing { get; set; }
        public Brush BackgroundBrush { get; set; }

        public void SetIndberetAccordingToUserSelection()
        {
            _felt.Indberet = _indberet;
        }

        public void SetIndberetDefault()
        {
            // Discards the user's choice and raises the event even when the value did not change,
            // so bound views read it again.
            _indberet = _felt.Indberet;
            OnPropertyChanged(nameof(Indberet));
        }

        /// <summary>
        /// The field as a row reads it: number (or rubrik), text and Nova value.
        /// </summary>
        public override string ToString()
        {
            // Example: with VisibleFeltNummer empty, RubrikNummer "12", Tekst "Renter" and Rettet
            // null, the result is "12 Renter"; empty parts are dropped, so no double spaces
            // appear.
            var nummer = string.IsNullOrEmpty(VisibleFeltNummer) ? RubrikNummer : VisibleFeltNummer;
            return string.Join(" ", new[] { nummer, Tekst, Rettet }.Where(part => !string.IsNullOrEmpty(part)));
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
