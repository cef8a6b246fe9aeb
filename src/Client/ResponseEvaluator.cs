namespace Dk.Zentevia.Tax.SAPro.Client
{
    /// <summary>
    /// Evaluterer webserivce response med hensyn til svarets status.
    /// </summary>
    internal partial class ResponseEvaluator : IResponseEvaluator
    {
    }
}
