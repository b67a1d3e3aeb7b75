/*
 * Sends the remote-shooting command with the stored parameter. It sends only after property 0x605
 * is read successfully with a value other than 1; otherwise it returns true without sending.
 */
using System;

using EDSDKLib;

namespace Garteno.Devices
{
	class EosSetRemoteShootingCommand : Command
	{
		private uint parameter;
		public EosSetRemoteShootingCommand(EosCameraDevice device, uint parameter) : base(device)
		{
			this.parameter = parameter;
		}

		public override bool Execute()
		{
			EosCameraDevice device = this.device as EosCameraDevice;

			UInt32 value;
			UInt32 cameraError = EDSDK.EdsGetPropertyData(device.Camera, 0x605, 0, out value);

			if (cameraError != EDSDK.EDS_ERR_OK || value == 1)
			{
				return true;
			}

			// The uint is cast to Int32 unchecked, so a value above Int32.MaxValue arrives as a
			// negative number.
			cameraError = EDSDK.EdsSendCommand(device.Camera, EDSDK.CameraCommand_SetRemoteShooting, (Int32)parameter);

			if (cameraError != EDSDK.EDS_ERR_OK)
			{
				// Busy returns false after OnDeviceBusy; other failures raise OnError and return
				// true.
				if (cameraError == EDSDK.EDS_ERR_DEVICE_BUSY)
				{
					device.OnDeviceBusy(new DeviceErrorEventArgs("Device is busy."));
					return false;
				}
				device.OnError(new DeviceErrorEventArgs("Set remote shooting command: " + EosFramework.ConvertErrorCodeToString(cameraError)));
				return true;
			}

			return true;
		}
	}
}
