/*
 * Simulates a device that answers text commands from a table loaded from a configuration file.
 * Write queues commands, and Process drains them on the caller's schedule, queuing one response
 * per command. Read hands the responses back one at a time. Both queues are concurrent, so
 * writing, processing and reading may happen on different threads.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Simulator.Interfaces;
using Brimerel.MIP.Reader.Simulator.Support;

namespace Brimerel.MIP.Reader.Alpha.Simulator
{
    public class AlphaDevice : ISimulatorDevice
    {
        private readonly int _deviceType;

        private readonly ConcurrentQueue<string> _commands = new();

        private readonly ConcurrentQueue<string> _responses = new();

        private Dictionary<string, string> _answers;

        public AlphaDevice(int deviceType)
        {
            _deviceType = deviceType;
        }

        public string ConfigurationFilePath { get; set; }

        public void Initialize()
        {
            // Lines without '=' are skipped, and each line splits at its first '=', so "A=B=C"
            // maps A to "B=C". A repeated key makes ToDictionary throw.
            _answers = File.ReadLines(ConfigurationFilePath)
                .Where(line => line.Contains('='))
                .Select(line => line.Split('=', 2))
                .ToDictionary(parts => parts[0], parts => parts[1]);
        }

        public void Write(string data)
        {
            if (data == BrimerelDevice.AbortCommand)
            {
                // An abort discards the commands still waiting, then is queued itself so that it
                // still gets a response.
                _commands.Clear();
            }
            _commands.Enqueue(data);
        }

        public string Read() => _responses.TryDequeue(out var response) ? response : string.Empty;

        public void Process(SimulatorController controller)
        {
            while (_commands.TryDequeue(out var command))
            {
                var status = string.Join(",", controller.TakeCommandStatus());
                // The configured answer is a format string: {0} takes the results text and {1}
                // takes the device type. An unknown command gets an empty answer.
                var answer = string.Format(_answers.GetValueOrDefault(command, ""), controller.ResultProvider?.Results, _deviceType);
                // TrimEnd drops the trailing space left by an empty answer, so an unanswered
                // MEASURE with status 0 becomes "MEASURE 0".
                _responses.Enqueue($"{command} {status} {answer}".TrimEnd());
            }
        }
    }
}
