/*
 * Raises a generic event, skipping the call when no handler is subscribed.
 */
using System;

namespace Brimerel.MIP.Platform.Common
{
    public static class EventHelper
    {
        public static void RaiseEvent<T>(EventHandler<T> handler, object sender, T args) => handler?.Invoke(sender, args);
    }
}
