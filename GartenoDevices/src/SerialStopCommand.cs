/*
 * Sends the stop frame 0x05 0x00 and raises OnStopped only when the reply's first byte is 0x01.
 * Any other reply is ignored without an event, a timeout raises OnError, and Execute always
 * returns true.
 */
using System;

namespace Garteno.Devices
{
    class SerialStopCommand : SerialCommand
    {
        public SerialStopCommand(SerialDevice device) : base(device, new byte[] { 0x05, 0x00 })
        {
        }

        public override bool Execute()
        {
            SerialDevice device = this.device as SerialDevice;

            try
            {
                WriteBufferToPort();

                ReadFromPort(out byte first, out byte second);

                if (first == 0x01)
                {
                    device.OnStopped(EventArgs.Empty);
                    return true;
                }
            }
            catch (TimeoutException)
            {
                device.OnError(new DeviceErrorEventArgs("Serial device timeout."));
                return true;
            }

            return true;
        }
    }
}
