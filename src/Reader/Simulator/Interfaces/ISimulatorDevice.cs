/*
 * A simulated device that is initialized, fed with Write, drained with Read and advanced by
 * Process.
 */
using Brimerel.MIP.Reader.Simulator.Support;

namespace Brimerel.MIP.Reader.Simulator.Interfaces
{
    public interface ISimulatorDevice
    {
        void Initialize();

        void Write(string data);

        string Read();

        void Process(SimulatorController controller);
    }
}
