/*
 * Calibration command: supplies the frame 0x02 0x00 to SerialCommand and overrides nothing, so
 * sending and reply handling come from the base class.
 */
namespace Garteno.Devices
{
    class SerialCalibrateCommand : SerialCommand
	{
		public SerialCalibrateCommand(SerialDevice device) : base(device, new byte[] { 0x02, 0x00 })
		{
		}
	}
}
