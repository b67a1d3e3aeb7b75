/*
 * Writes one camera property through EDSDK, sizing the payload with Marshal.SizeOf, so a boxed
 * uint sends 4 bytes. Data must be a non-null value whose marshalled size fits the property. Busy
 * returns false after OnDeviceBusy; any other failure raises OnError and returns true.
 */
using System.Runtime.InteropServices;

using EDSDKLib;

namespace Garteno.Devices
{
	class EosSetPropertyCommand : Command
	{
		private uint propertyID;
		private object data;
		public EosSetPropertyCommand(EosCameraDevice device, uint propertyID, object data) : base(device) {
			this.propertyID = propertyID;
			this.data = data;
		}

		public override bool Execute()
		{
			uint cameraError = EDSDK.EDS_ERR_OK;

			EosCameraDevice device = this.device as EosCameraDevice;
			cameraError = EDSDK.EdsSetPropertyData(device.Camera,
				propertyID,
				0,
				Marshal.SizeOf(data),
				data);

			if (cameraError != EDSDK.EDS_ERR_OK)
			{
				if (cameraError == EDSDK.EDS_ERR_DEVICE_BUSY)
				{
					device.OnDeviceBusy(new DeviceErrorEventArgs("Device is busy"));
					return false;
				}
				device.OnError(new DeviceErrorEventArgs("Set property command: " + EosFramework.ConvertErrorCodeToString(cameraError)));
			}

			return true;
		}
	}
}
