/*
 * Wraps one string-to-object dictionary, created once; Values has no setter, so only its entries
 * change.
 */
using System.Collections.Generic;

namespace Seltator
{
    public class CalculationResult2
    {
        public Dictionary<string, object> Values
        {
            get { return results; }
        }
        private readonly Dictionary<string, object> results = new Dictionary<string, object>();
    }
}
