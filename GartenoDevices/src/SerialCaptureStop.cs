/*
 * Supplies the frame 0x07 0x00 to SerialCommand and overrides nothing, so sending and reply
 * handling come from the base class.
 */
using System.IO.Ports;

namespace Garteno.Devices
{
    class SerialCaptureStop : SerialCommand
    {
        public SerialCaptureStop(SerialDevice device) : base(device, new byte[] { 0x07, 0x00 })
        {

        }
    }
}
