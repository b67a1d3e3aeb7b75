/*
 * Sends the move frame 0x03 0x00 and reads a two-byte reply. Code 0x07 reports busy and 0x05
 * raises OnCaptureDone. Any other code is ignored, and a timeout raises OnError. Every path
 * returns true.
 */
using System;

namespace Garteno.Devices
{
    class SerialMoveCommand : SerialCommand
    {
        public SerialMoveCommand(SerialDevice device) : base(device, new byte[] { 0x03, 0x00 })
        {
        }

        public override bool Execute()
        {
            SerialDevice device = this.device as SerialDevice;

            try
            {
                WriteBufferToPort();

                ReadFromPort(out byte first, out byte last);

                if (first == 0x07)
                {
                    device.OnDeviceBusy(new DeviceErrorEventArgs("Serial device is busy."));
                    return true;
                }
                else if (first == 0x05)
                {
                    device.OnCaptureDone(EventArgs.Empty);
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
