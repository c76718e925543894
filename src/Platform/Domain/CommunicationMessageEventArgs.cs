/*
 * Event data carrying a message text and the kind of message.
 */
using System;

namespace Brimerel.MIP.Platform.Domain
{
    public class CommunicationMessageEventArgs : EventArgs
    {
        public string Message { get; set; }

        public CommunicationMessageType Type { get; set; }
    }
}
