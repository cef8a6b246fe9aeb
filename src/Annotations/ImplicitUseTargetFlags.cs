using System;

namespace Dk.Zentevia.Tax.SAPro.Annotations
{
  /// <summary>
  /// Specify what is considered to be used implicitly when marked
  /// with <see cref="ImplicitUseKindFlags"/> or <see cref="UsedImplicitlyAttribute"/>
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags {
    /// <summary>
    /// Default is Itself, which is 1.
    /// </summary>
    Default = Itself,
    Itself = 1,
    Members = 2,
    /// <summary>
    /// WithMembers is Itself | Members, which is 1 | 2 = 3.
    /// </summary>
    WithMembers = Itself | Members
  }
}
