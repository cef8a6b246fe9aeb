namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    /// <summary>
    /// A skema of the taxpayer data, with its fields and its report rules.
    /// </summary>
    internal interface ISkema : IBaseSkema, IIndberetResolver
    {
    }
}
