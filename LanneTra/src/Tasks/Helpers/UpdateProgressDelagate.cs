/*
 * Progress callback that receives a map from UpdateValue keys to string values.
 */
namespace LanneTra.Tasks.Helpers
{
    using System.Collections.Generic;

    public delegate void UpdateProgressDelagate(Dictionary<UpdateValue, string> changes);
}
