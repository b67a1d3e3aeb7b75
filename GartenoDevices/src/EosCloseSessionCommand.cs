/*
 * Queued command that closes the EDSDK session of an EosCameraDevice.
 */
using EDSDKLib;

namespace Garteno.Devices
{
	class EosCloseSessionCommand : Command
	{
		public EosCloseSessionCommand(EosCameraDevice device) : base(device) { }

		public override bool Execute()
		{
			EosCameraDevice device = this.device as EosCameraDevice;

			uint cameraError = EDSDK.EdsCloseSession(device.Camera);
			if (cameraError != EDSDK.EDS_ERR_OK)
			{
				// A failure goes to OnError with the converted code, and Execute returns true in
				// every case.
				device.OnError(new DeviceErrorEventArgs("Close session command: " + EosFramework.ConvertErrorCodeToString(cameraError)));
			}

			return true;
		}
	}
}
