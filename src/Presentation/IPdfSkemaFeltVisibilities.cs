namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    /// <summary>
    /// The filters of the overview PDF, one per section, all built on the base filter.
    /// </summary>
    internal interface IBasePdfSkemaFeltVisibility : ISkemaFeltVisibility { }

    internal interface IKanIkkeIndberettesSkemaFeltVisibility : ISkemaFeltVisibility { }

    internal interface IKanIndberettesFravalgtSkemaFeltVisibility : ISkemaFeltVisibility { }

    internal interface IKanIndberettesTilvalgtSkemaFeltVisibility : ISkemaFeltVisibility { }

    internal interface IFeltLaastSkemaFeltVisibility : ISkemaFeltVisibility { }
}
