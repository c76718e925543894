/*
 * Adapts an interval-based simulator to the ISimulator and ISimulatorController interfaces through
 * explicit interface implementations. Start stores the product id and serial number, then
 * initializes and starts the base simulator. Initialization launches a long-running task that
 * reads device data in a loop and raises NewResponse for each non-empty read. Commands and aborts
 * are written as device data. Controller calls pass result providers and status codes to the
 * controller instance, and they are ignored until the simulator is initialized. Deinitialization
 * and Dispose wait for the polling task, which exits once the initialization cancellation token is
 * cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Simulator;
using Brimerel.MIP.Reader.Simulator.Interfaces;
using Brimerel.MIP.Reader.Simulator.Support;

namespace Brimerel.MIP.Reader.Alpha.Simulator
{
    /// <summary>
    /// ISimulator Support for Varioskan testability
    /// <remarks>Method comments, documentation only within methods interface</remarks>
    /// </summary>
    public class AlphaSimulator : IntervalSimulator, ISimulator, ISimulatorController
    {
        /// <summary>
        /// Polling task that InitializeService creates. DeinitializeService waits for it, and
        /// Dispose waits for it again, then disposes it and clears the field.
        /// </summary>
        private Task _responseTask;

        private event EventHandler<CommunicationMessageEventArgs> _communicationErrorInternal = delegate { };

        private event EventHandler<CommunicationMessageEventArgs> _newResponseInternal;

        event EventHandler<CommunicationMessageEventArgs> ISimulator.NewResponse
        {
            add { _newResponseInternal += value; }
            remove { _newResponseInternal -= value; }
        }

        event EventHandler<CommunicationMessageEventArgs> ISimulator.CommunicationError
        {
            add { _communicationErrorInternal += value; }
            remove { _communicationErrorInternal -= value; }
        }

        /// <summary>
        /// DeviceType is narrowed to short, so the value must fit in 16 bits to round-trip.
        /// </summary>
        short ISimulator.ProductId => (short)DeviceType;

        string ISimulator.SerialNumber => SerialNumber;

        ISimulatorController ISimulator.Controller => this;

        /// <summary>
        /// Gets the default configuration file name (without path).
        /// </summary>
        protected override string DefaultConfigurationFileName => "VarioskanLuxSimulator.ini";

        #region Public Methods

        /// <summary>
        /// DeviceType and SerialNumber are set before Initialize so that base initialization sees
        /// the requested identity. The method reports success unconditionally.
        /// </summary>
        bool ISimulator.Start(short productId, string serialNumber)
        {
            DeviceType = productId;
            SerialNumber = serialNumber;

            Initialize();
            Start();

            return true;
        }

        void ISimulator.Stop()
        {
            // Stop is skipped before initialization, so calling it on a simulator that was never
            // started does nothing.
            if (IsInitialized)
            {
                Stop();
            }
        }

        bool ISimulator.SendCommand(string command)
        {
            WriteDeviceData(command);
            return true;
        }

        bool ISimulator.Abort()
        {
            // The abort command is written only after initialization, but the method returns true
            // either way.
            if (IsInitialized)
            {
                WriteDeviceData(BrimerelDevice.AbortCommand);
            }
            return true;
        }

        void ISimulator.SetProperty(string name, string value)
        {
            SetProperty(name, value);
        }

        string ISimulator.GetProperty(string name)
        {
            return GetProperty(name);
        }

        void ISimulatorController.SetMeasurementResults(System.Collections.Generic.IEnumerable<double> values)
        {
            if (!IsInitialized)
            {
                return;
            }

            // A null sequence clears the provider, which removes any injected results. Otherwise
            // the values are wrapped in a new ResultProvider.
            if (values != null)
            {
                ControllerInstance.SetResultProvider(CreateResultProvider(values));
            }
            else
            {
                ControllerInstance.SetResultProvider(null);
            }
        }

        void ISimulatorController.SetStatus(int statusCode)
        {
            if (!IsInitialized)
            {
                return;
            }

            // The single code is wrapped in a one-element array because the controller takes a
            // status sequence.
            ControllerInstance.SetPendingStatus(new[] { statusCode });
        }

        void ISimulatorController.SetNextCommandStatus(int statusCode)
        {
            if (!IsInitialized)
            {
                return;
            }

            // Also sent as a one-element array. By its name, it applies to the following command
            // rather than to the current status.
            ControllerInstance.SetNextCommandStatus(new[] { statusCode });
        }

        #endregion Public Methods

        /// <summary>
        /// Releases all used resources.
        /// </summary>
        /// <param name="disposing">
        /// True if called from Dispose() to free disposable resources,
        /// false if called from the runtime to free non-disposable resources. In the latter
        /// case it is not save to access non-static class members or fields!
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first, and only then is the polling task waited on and
            // disposed. Waiting first lets the task finish before Dispose is called on it.
            base.Dispose(disposing);

            if (disposing)
            {
                if (_responseTask != null)
                {
                    TaskHelper.SafeWaitCancelableTask(_responseTask);
                    _responseTask.Dispose();
                    _responseTask = null;
                }
            }
        }

        protected override ISimulatorDevice CreateSimulatorDevice(int deviceType)
        {
            return new AlphaDevice(deviceType)
            {
                ConfigurationFilePath = GetConfigurationFilePath()
            };
        }

        /// <summary>
        /// Initialize derived service.
        /// </summary>
        /// <param name="device">The device context</param>
        /// <param name="cancellationToken">The cancellation token</param>
        protected override void InitializeService(ISimulatorDevice device, CancellationToken cancellationToken)
        {
            base.InitializeService(device, cancellationToken);

            // The token is passed twice: as the state object that ResponseThread casts back, and
            // as the task's own cancellation token. LongRunning suits a loop that sleeps for the
            // simulator's whole lifetime.
            _responseTask = new Task(ResponseThread, cancellationToken, cancellationToken, TaskCreationOptions.LongRunning);
            _responseTask.Start();
        }

        /// <summary>
        /// Deinitialize derived service.
        /// </summary>
        /// <param name="device">The device context</param>
        /// <param name="normalShutdown">True if controlled closure, false for closure due to exception</param>
        protected override void DeinitializeService(ISimulatorDevice device, bool normalShutdown)
        {
            base.DeinitializeService(device, normalShutdown);

            if (_responseTask != null)
            {
                // This only waits for the task. Disposing the task and nulling the field are left
                // to Dispose.
                TaskHelper.SafeWaitCancelableTask(_responseTask);
            }
        }

        private static ResultProvider CreateResultProvider(System.Collections.Generic.IEnumerable<double> values)
        {
            var provider = new ResultProvider();
            provider.SetResults(values);
            return provider;
        }

        private void ResponseThread(object obj)
        {
            var cancellationToken = (CancellationToken)obj;

            // With do-while, at least one read happens even if cancellation is already requested.
            // Cancellation is checked only after the 100 ms sleep, so stopping can lag by about
            // one read plus 100 ms.
            do
            {
                var response = ReadDeviceData();
                // Empty reads are dropped so that subscribers see only real responses.
                if (response.Length > 0)
                {
                    OnNewResponse(response);
                }
                Thread.Sleep(100);
            } while (!cancellationToken.IsCancellationRequested);
        }

        private void OnNewResponse(string response)
        {
            var args = new CommunicationMessageEventArgs();
            args.Message = response;
            // Responses coming from the device are tagged as Read messages.
            args.Type = CommunicationMessageType.Read;
            EventHelper.RaiseEvent(_newResponseInternal, this, args);
        }
    }
}
