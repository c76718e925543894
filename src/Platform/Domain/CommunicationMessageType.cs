/*
 * Kinds of communication message; Read is the only member.
 */
namespace Brimerel.MIP.Platform.Domain
{
    public enum CommunicationMessageType
    {
        Read
    }
}
