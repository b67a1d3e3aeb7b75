/*
 * Checks the device identity with the frame 0x01 0x00. It reports 1 if the two-byte reply equals
 * 31415, 0 if it does not and 10 on timeout.
 */
using System;

namespace Garteno.Devices
{
    class SerialIdCommand : SerialCommand
    {
        public SerialIdCommand(SerialDevice device) : base(device, new byte[] { 0x01, 0x00 })
        {
        }

        public override bool Execute()
        {
            SerialDevice device = this.device as SerialDevice;

            try
            {
                WriteBufferToPort();

                ReadFromPort(out byte first, out byte second);

                // BitConverter uses machine byte order; on little-endian hardware the first byte
                // is the low one, so 31415 (0x7AB7) needs first 0xB7 and second 0x7A.
                if (BitConverter.ToInt16(new byte[] { first, second }, 0) != 31415)
                {
                    device.OnIdEvent(new SerialDeviceEventArgs(0));
                } 
                else
                {
                    device.OnIdEvent(new SerialDeviceEventArgs(1));
                }
            } catch (TimeoutException)
            {
                device.OnIdEvent(new SerialDeviceEventArgs(10));
            }

            return true;
        }
    }
}
