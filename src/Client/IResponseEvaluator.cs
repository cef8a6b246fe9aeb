namespace Dk.Zentevia.Tax.SAPro.Client
{
    /// <summary>
    /// Evaluterer webserivce response med hensyn til svarets status.
    /// </summary>
    internal interface IResponseEvaluator
    {
        /// <summary>
        /// Checks the response status and returns response data for the caller to use.
        /// </summary>
        IResponseData Evaluate(IResponseData responseData);
    }
}
