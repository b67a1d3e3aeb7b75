/*
 * Reset command: supplies the frame 0x04 0x00 to SerialCommand and overrides nothing, so sending
 * and reply handling come from the base class.
 */
namespace Garteno.Devices
{
    class SerialResetCommand : SerialCommand
    {
        public SerialResetCommand(SerialDevice device) : base(device, new byte[] { 0x04, 0x00 })
        {
        }
    }
}
