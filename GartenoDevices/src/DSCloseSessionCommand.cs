/*
 * Queued command that stops DirectShow capture for a DSCameraDevice.
 */
namespace Garteno.Devices
{
    class DSCloseSessionCommand : Command
    {
        public DSCloseSessionCommand(DSCameraDevice device) : base(device)
        {
        }

        public override bool Execute()
        {
            DSCameraDevice device = this.device as DSCameraDevice;

            // SignalToStop only asks for the stop; WaitForStop blocks until capture has ended, so
            // the stop is finished before the next queued command runs.
            device.VideoDevice.SignalToStop();
            device.VideoDevice.WaitForStop();

            return true;
        }
    }
}
