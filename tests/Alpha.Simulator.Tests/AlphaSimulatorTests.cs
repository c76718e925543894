/*
 * xUnit tests that drive an AlphaSimulator through its interface. Responses land in a blocking
 * collection fed by the NewResponse event. Send writes a command and then waits for the next
 * response. Each test gets a fresh simulator, which Dispose stops.
 */
using System;
using System.Collections.Concurrent;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Simulator.Interfaces;
using Xunit;

namespace Brimerel.MIP.Reader.Alpha.Simulator.Tests
{
    public class AlphaSimulatorTests : IDisposable
    {
        private readonly ISimulator _simulator = new AlphaSimulator();

        private readonly BlockingCollection<CommunicationMessageEventArgs> _responses = new();

        public AlphaSimulatorTests()
        {
            _simulator.NewResponse += (sender, args) => _responses.Add(args);
        }

        public void Dispose() => _simulator.Stop();

        [Fact]
        public void AnswersConfiguredAndUnknownCommands()
        {
            _simulator.Start(1234, "SN-42");

            Assert.Equal(1234, _simulator.ProductId);
            Assert.Equal("SN-42", _simulator.SerialNumber);
            // An expected text is the echoed command, the comma-joined status, then the configured
            // answer, which here ends with the product id 1234.
            Assert.Equal("IDENTIFY 0 Varioskan LUX 1234", Send("IDENTIFY"));
            // With no results set, MEASURE formats to an empty answer and leaves no trailing
            // space.
            Assert.Equal("MEASURE 0", Send("MEASURE"));
            // An unknown command has no configured answer, so only its echo "BOGUS 1" and status 0
            // remain.
            Assert.Equal("BOGUS 1 0", Send("BOGUS 1"));
        }

        [Fact]
        public void MeasureAnswersTheControllersResults()
        {
            _simulator.Start(1, "SN");
            _simulator.Controller.SetMeasurementResults(new[] { 0.125, 3.5, 42.0 });

            Assert.Equal("MEASURE 0 0.125,3.5,42", Send("MEASURE"));
            Assert.Equal("MEASURE 0 0.125,3.5,42", Send("MEASURE"));
            // Clearing the results brings back the bare "MEASURE 0" response.
            _simulator.Controller.SetMeasurementResults(null);
            Assert.Equal("MEASURE 0", Send("MEASURE"));
        }

        [Fact]
        public void NextCommandStatusOutranksThePendingStatusOnce()
        {
            _simulator.Start(1, "SN");
            _simulator.Controller.SetStatus(5);
            _simulator.Controller.SetNextCommandStatus(7);

            // Status 7 is used up by the first command, and the second falls back to the standing
            // status 5.
            Assert.Equal("MEASURE 7", Send("MEASURE"));
            Assert.Equal("MEASURE 5", Send("MEASURE"));
        }

        [Fact]
        public void AbortAndStopEndTheAnswersUntilTheNextStart()
        {
            Assert.True(_simulator.Abort());
            _simulator.Controller.SetStatus(5);
            _simulator.Start(1, "SN");
            _simulator.Abort();
            // Status 5, set before Start, does not carry over: the abort answers with status 0.
            Assert.Equal("ABORT 0", Next());

            _simulator.Stop();
            _simulator.SendCommand("IDENTIFY");
            // After Stop, no response may arrive within half a second.
            Assert.False(_responses.TryTake(out _, 500));

            _simulator.Start(99, "SN");
            // A new Start answers again, now with product id 99.
            Assert.Equal("IDENTIFY 0 Varioskan LUX 99", Send("IDENTIFY"));
        }

        [Fact]
        public void PropertiesAreKeptByName()
        {
            _simulator.SetProperty("Mode", "Fast");

            Assert.Equal("Fast", _simulator.GetProperty("Mode"));
            Assert.Null(_simulator.GetProperty("Other"));
        }

        private string Send(string command)
        {
            _simulator.SendCommand(command);
            return Next();
        }

        private string Next()
        {
            // Each response must arrive within five seconds and be of type Read.
            Assert.True(_responses.TryTake(out var response, 5000));
            Assert.Equal(CommunicationMessageType.Read, response.Type);
            return response.Message;
        }
    }
}
