/*
 * Internal contract for a source that returns its parameters as string pairs.
 */
using UnityEngine;
using System.Collections.Generic;


namespace AnalyticsPack
{
    interface IEngineParams
    {

        Dictionary<string, string> GetAllParams();
        
    }
}
