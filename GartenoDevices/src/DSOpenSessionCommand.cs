/*
 * Queued command that starts DirectShow capture; frames then arrive through DSCameraDevice's
 * handlers, and Execute reports success unconditionally.
 */
namespace Garteno.Devices
{
    class DSOpenSessionCommand : Command
    {
        public DSOpenSessionCommand(DSCameraDevice device) : base(device)
        {
        }

        public override bool Execute()
        {
            DSCameraDevice device = this.device as DSCameraDevice;
            device.VideoDevice.Start();

            return true;
        }
    }
}
