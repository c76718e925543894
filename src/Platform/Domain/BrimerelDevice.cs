/*
 * Holds the command text that the device treats as an abort.
 */
namespace Brimerel.MIP.Platform.Domain
{
    public static class BrimerelDevice
    {
        public const string AbortCommand = "ABORT";
    }
}
