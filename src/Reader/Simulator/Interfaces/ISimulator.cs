/*
 * Contract of a simulator: it is started with a product id and a serial number and then takes
 * commands or an abort. It reports responses and errors through events, keeps named properties,
 * and exposes a controller for its status and results.
 */
using System;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Simulator.Interfaces
{
    public interface ISimulator
    {
        event EventHandler<CommunicationMessageEventArgs> NewResponse;

        event EventHandler<CommunicationMessageEventArgs> CommunicationError;

        short ProductId { get; }

        string SerialNumber { get; }

        ISimulatorController Controller { get; }

        bool Start(short productId, string serialNumber);

        void Stop();

        bool SendCommand(string command);

        bool Abort();

        void SetProperty(string name, string value);

        string GetProperty(string name);
    }
}
