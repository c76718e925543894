/*
 * Stores measurement values as one comma-joined, culture-invariant text; for example, 0.125, 3.5
 * and 42.0 become "0.125,3.5,42".
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brimerel.MIP.Reader.Simulator.Support
{
    public class ResultProvider
    {
        public string Results { get; private set; }

        public void SetResults(IEnumerable<double> values) => Results = string.Join(",", values.Select(v => v.ToString(CultureInfo.InvariantCulture)));
    }
}
