/*
 * Asks the device for one property by sending the frame 0x08 followed by the property id, then
 * reads a two-byte reply in the same call. Reply code 0x07 reports busy, 0x0A passes the second
 * byte to OnGetProperty, and any other code is ignored. A timeout raises OnError. Every path
 * returns true.
 */
using System;

namespace Garteno.Devices
{
    class SerialGetProperty : SerialCommand
    {
        public SerialGetProperty(SerialDevice device, byte propertyId) : base(device ,new byte[] { 0x08, propertyId }) { }

        public override bool Execute()
        {
            SerialDevice device = this.device as SerialDevice;

            try
            {
                WriteBufferToPort();

                ReadFromPort(out byte cmdResponse, out byte propertyValue);

                if (cmdResponse == 0x07)
                {
                    device.OnDeviceBusy(new DeviceErrorEventArgs("Serial device is busy."));
                    return true;
                }
                else if (cmdResponse == 0x0A)
                {
                    device.OnGetProperty(new SerialDeviceEventArgs(propertyValue));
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
