/*
 * Converts one Skema subtype into a backend data class with a public parameterless constructor,
 * with one path for same and delete actions and another for create and update actions.
 */
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Because of the in and out variance, an IConverts&lt;Skema, X&gt; can be used where an
    /// IConverts&lt;SomeSkema, X&gt; is expected.
    /// </summary>
    interface IConverts<in TSkema, out TBackendData>
        where TSkema : Skema
        where TBackendData : class, new()
    {
        TBackendData ConvertSameDelete(TSkema skema, SkemaIndberetActionEnum action);
        TBackendData ConvertCreateUpdate(TSkema skema, SkemaIndberetActionEnum action);
    }
}
