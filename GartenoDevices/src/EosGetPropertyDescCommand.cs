/*
 * Reads the allowed-value description of camera properties through EDSDK. It stores the
 * description on the device with SetPropertyDesc and raises a description-changed event that
 * carries the id as an IntPtr.
 */
using System;

using EDSDKLib;

namespace Garteno.Devices
{
	class EosGetPropertyDescCommand : Command
	{
		private uint propertyID;

		public EosGetPropertyDescCommand(EosCameraDevice device, uint propertyID) : base(device) { this.propertyID = propertyID; }

		public override bool Execute()
		{
			uint cameraError = GetPropertyDesc(propertyID);

			if (cameraError != EDSDK.EDS_ERR_OK)
			{
				// Code 0xA102 makes Execute return false without any event. Busy also returns
				// false but raises OnDeviceBusy. Every other failure returns true silently.
				if (cameraError == 0xA102)
				{
					return false;
				}
				if (cameraError == EDSDK.EDS_ERR_DEVICE_BUSY)
				{
					device.OnDeviceBusy(new DeviceErrorEventArgs("Device is busy"));
					return false;
				}
			}

			return true;
		}

		private uint GetPropertyDesc(uint propertyID)
		{
			uint cameraError = EDSDK.EDS_ERR_OK;
			EDSDK.EdsPropertyDesc propertyDesc = new EDSDK.EdsPropertyDesc();

			// PropID_Unknown walks 11 ids in order, stopping at the first failure and returning
			// its code.
			if (propertyID == EDSDK.PropID_Unknown)
			{
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x436);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x401);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x106);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x406);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x405);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x402);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x403);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x407);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x100);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x50E);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetPropertyDesc(0x01000423);
				return cameraError;
			}

			EosCameraDevice device = this.device as EosCameraDevice;
			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				cameraError = EDSDK.EdsGetPropertyDesc(device.Camera, propertyID, out propertyDesc);
			}

			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				// Passed by ref, so the setter works on the struct filled by EdsGetPropertyDesc.
				device.SetPropertyDesc(propertyID, ref propertyDesc);
			}

			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				device.OnPropertyDescChanged(new CameraPropertyDescChangedEventArgs(new IntPtr(propertyID)));
			}

			return cameraError;
		}
	}


	public class CameraPropertyDescChangedEventArgs : EventArgs
	{
		public IntPtr PropertyId { get; private set; }

		public CameraPropertyDescChangedEventArgs(IntPtr propertyId) : base()
		{
			PropertyId = propertyId;
		}
	}
}
