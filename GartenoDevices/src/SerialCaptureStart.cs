/*
 * Supplies the frame 0x06 0x00 to SerialCommand and overrides nothing, so sending and reply
 * handling come from the base class.
 */
namespace Garteno.Devices
{
    class SerialCaptureStart : SerialCommand
    {
        public SerialCaptureStart(SerialDevice device) : base(device, new byte[] { 0x06, 0x00 })
        {
        }
    }
}
