/*
 * Carries a readable error text for the device error and busy events raised by the commands.
 */
using System;

namespace Garteno.Devices
{
    public class DeviceErrorEventArgs : EventArgs
    {
        public string Message { get; }

        public DeviceErrorEventArgs(string message)
        {
            Message = message;
        }
    }
}
