/*
 * Base for simulators that drive a device by polling. Initialize builds the device, a fresh
 * cancellation source and a controller. Start then runs a background loop that calls the device's
 * Process every 50 ms until Stop cancels it. Stop waits for the loop to end before deinitializing,
 * and Dispose stops only an initialized instance. Subclasses supply the device and the
 * configuration file name, and they may hook initialization and shutdown. Named properties live in
 * a dictionary outside this lifecycle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Reader.Simulator.Interfaces;
using Brimerel.MIP.Reader.Simulator.Support;

namespace Brimerel.MIP.Reader.Simulator
{
    public abstract class IntervalSimulator : IDisposable
    {
        private const int Interval = 50;

        private readonly Dictionary<string, string> _properties = new();

        private ISimulatorDevice _device;

        private CancellationTokenSource _cancellation;

        private Task _processTask;

        protected int DeviceType { get; set; }

        protected string SerialNumber { get; set; }

        protected bool IsInitialized { get; private set; }

        protected SimulatorController ControllerInstance { get; private set; }

        protected abstract string DefaultConfigurationFileName { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract ISimulatorDevice CreateSimulatorDevice(int deviceType);

        protected void Initialize()
        {
            _device = CreateSimulatorDevice(DeviceType);
            _cancellation = new CancellationTokenSource();
            ControllerInstance = new SimulatorController();
            // IsInitialized is set only after the device initializes, so if the configuration load
            // throws, the simulator stays uninitialized and Dispose skips Stop.
            InitializeService(_device, _cancellation.Token);
            IsInitialized = true;
        }

        protected void Start()
        {
            var token = _cancellation.Token;
            // Start needs a prior Initialize, since _cancellation is created there. If the token
            // is already canceled, the task never runs and ends canceled, which the wait in Stop
            // absorbs.
            _processTask = Task.Run(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    _device.Process(ControllerInstance);
                    // Thread.Sleep ignores the token, so a stop is noticed only after the current
                    // Process call and up to one 50 ms interval.
                    Thread.Sleep(Interval);
                }
            }, token);
        }

        protected void Stop()
        {
            _cancellation.Cancel();
            // Waiting here ensures that no Process call overlaps DeinitializeService.
            TaskHelper.SafeWaitCancelableTask(_processTask);
            DeinitializeService(_device, true);
            IsInitialized = false;
        }

        /// <summary>
        /// A write made before Initialize is dropped rather than queued.
        /// </summary>
        protected void WriteDeviceData(string data) => _device?.Write(data);

        protected string ReadDeviceData() => _device.Read();

        protected void SetProperty(string name, string value) => _properties[name] = value;

        protected string GetProperty(string name) => _properties.GetValueOrDefault(name);

        protected string GetConfigurationFilePath() => Path.Combine(AppContext.BaseDirectory, DefaultConfigurationFileName);

        protected virtual void InitializeService(ISimulatorDevice device, CancellationToken cancellationToken) => device.Initialize();

        protected virtual void DeinitializeService(ISimulatorDevice device, bool normalShutdown)
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && IsInitialized)
            {
                Stop();
            }
        }
    }
}
