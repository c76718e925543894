/*
 * Holds the status codes and the result provider that the device reads while it answers commands.
 */
using System.Threading;

namespace Brimerel.MIP.Reader.Simulator.Support
{
    public class SimulatorController
    {
        private int[] _pendingStatus;

        private int[] _nextCommandStatus;

        public ResultProvider ResultProvider { get; private set; }

        public void SetResultProvider(ResultProvider provider) => ResultProvider = provider;

        public void SetPendingStatus(int[] statusCodes) => _pendingStatus = statusCodes;

        public void SetNextCommandStatus(int[] statusCodes) => _nextCommandStatus = statusCodes;

        /// <summary>
        /// The next-command status is taken and cleared atomically, so it applies to one command
        /// only. After that, the standing pending status is returned, or { 0 } when none is set.
        /// </summary>
        public int[] TakeCommandStatus() => Interlocked.Exchange(ref _nextCommandStatus, null) ?? _pendingStatus ?? new[] { 0 };
    }
}
