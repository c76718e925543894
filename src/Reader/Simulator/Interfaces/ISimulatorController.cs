/*
 * Lets callers steer the measurement results, the standing status code and the one-shot
 * next-command status.
 */
using System.Collections.Generic;

namespace Brimerel.MIP.Reader.Simulator.Interfaces
{
    public interface ISimulatorController
    {
        void SetMeasurementResults(IEnumerable<double> values);

        void SetStatus(int statusCode);

        void SetNextCommandStatus(int statusCode);
    }
}
