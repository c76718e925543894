#:project ../src/Brimerel.MIP.csproj
// Example host: starts the simulator, sends each argument as a command and prints the responses.
using Brimerel.MIP.Reader.Alpha.Simulator;
using Brimerel.MIP.Reader.Simulator.Interfaces;

ISimulator simulator = new AlphaSimulator();
simulator.NewResponse += (sender, e) => Console.WriteLine(e.Message);
simulator.Start(1, "EXAMPLE");
foreach (var command in args)
{
    simulator.SendCommand(command);
}
// Give the background loop time to answer every command before stopping the simulator.
Thread.Sleep(1000);
simulator.Stop();
