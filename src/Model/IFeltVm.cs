/*
 * The view-model form of an IFelt: adds change notification, a settable background brush, a
 * CanJump flag and two ways to set the Indberet choice.
 */
using System.ComponentModel;
using System.Windows.Media;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IFeltVm : IFelt, INotifyPropertyChanged
    {
        /// <summary>
        /// Applies the user's selection, as opposed to SetIndberetDefault below.
        /// </summary>
        void SetIndberetAccordingToUserSelection();
        /// <summary>Use only while ISaProApp.CreateNovaWrapperView...(..)</summary>
        void SetIndberetDefault();

        Brush BackgroundBrush { get; set; }

        bool CanJump { get; }
    }
}
