/*
 * Takes a still by triggering the snapshot; the image comes back later through the SnapshotFrame
 * handler as a download event, not from Execute.
 */
using Accord.Video;
using Accord.Video.DirectShow;

namespace Garteno.Devices
{
	class DSTakePictureCommand : Command
	{
		public DSTakePictureCommand(DSCameraDevice device) : base(device) { }

		public override bool Execute()
		{
			DSCameraDevice device = this.device as DSCameraDevice;

			device.VideoDevice.SimulateTrigger();

			return true;
		}
	}
}
