/*
 * Reads camera properties through EDSDK, stores them on the EosCameraDevice and raises a
 * property-changed event for each one read. Execute asks GetProperty for one id, or for a fixed
 * list when the id is PropID_Unknown. GetProperty first queries the property's type and size, then
 * reads the value with the matching overload and hands it to the device's typed setter. Only a
 * busy error makes Execute return false; other errors are dropped without an event.
 */
using System;

using EDSDKLib;

namespace Garteno.Devices
{
	class EosGetPropertyCommand : Command
	{
		private uint propertyID;

		public EosGetPropertyCommand(EosCameraDevice device, uint propertyID) : base(device) { this.propertyID = propertyID; }

		public override bool Execute()
		{
			uint cameraError = GetProperty(propertyID);

			if (cameraError != EDSDK.EDS_ERR_OK)
			{
				if (cameraError == EDSDK.EDS_ERR_DEVICE_BUSY)
				{
					device.OnDeviceBusy(new DeviceErrorEventArgs("Device is busy"));
					return false;
				} 
			}

			return true;
		}

		private uint GetProperty(uint propertyID)
		{
			uint cameraError = EDSDK.EDS_ERR_OK;
			EDSDK.EdsDataType dataType = EDSDK.EdsDataType.Unknown;
			int dataSize = 0;

			// PropID_Unknown reads 17 ids in order through recursive calls and stops at the first
			// failure, returning that code; ids read before it stay stored and announced.
			if (propertyID == EDSDK.PropID_Unknown)
			{
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x436);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x401);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x106);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x406);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x405);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x402);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x403);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x407);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x100);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x40A);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x08);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x01000415);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x01000423);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x01000506);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x01000422);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x01000438);
				if (cameraError == EDSDK.EDS_ERR_OK)
					cameraError = GetProperty(0x01000421);


				return cameraError;
			}

			EosCameraDevice device = this.device as EosCameraDevice;
			cameraError = EDSDK.EdsGetPropertySize(device.Camera,
													propertyID,
													0,
													out dataType,
													out dataSize);

			// A data type not listed below stores nothing but leaves the code OK, so the changed
			// event still fires.
			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				if (dataType == EDSDK.EdsDataType.UInt32)
				{
					UInt32 data;
					cameraError = EDSDK.EdsGetPropertyData(device.Camera, propertyID, 0, out data);
					if (cameraError == EDSDK.EDS_ERR_OK)
					{
						device.SetPropertyUInt32(propertyID, data);
					}
				}
				else if (dataType == EDSDK.EdsDataType.Int32)
				{
					// Int32 properties are read through the UInt32 overload and passed on to
					// SetPropertyInt32.
					UInt32 data;
					cameraError = EDSDK.EdsGetPropertyData(device.Camera, propertyID, 0, out data);
					if (cameraError == EDSDK.EDS_ERR_OK)
					{
						device.SetPropertyInt32(propertyID, data);
					}
				}
				else if (dataType == EDSDK.EdsDataType.String)
				{
					string str;
					cameraError = EDSDK.EdsGetPropertyData(device.Camera, propertyID, 0, out str);
					if (cameraError == EDSDK.EDS_ERR_OK)
					{
						device.SetPropertyString(propertyID, str);
					}
				}
				else if (dataType == EDSDK.EdsDataType.FocusInfo)
				{
					EDSDK.EdsFocusInfo focusInfo;
					cameraError = EDSDK.EdsGetPropertyData(device.Camera, propertyID, 0, out focusInfo);
					if (cameraError == EDSDK.EDS_ERR_OK)
					{
						device.SetPropertyFocusInfo(propertyID, focusInfo);
					}
				}
				else if (dataType == EDSDK.EdsDataType.ByteBlock)
				{
					// The buffer is sized from the dataSize returned by the size query.
					byte[] byteBlock = new byte[dataSize];
					cameraError = EDSDK.EdsGetPropertyData(device.Camera, propertyID, 0, out byteBlock);
					if (cameraError == EDSDK.EDS_ERR_OK)
					{
						device.SetPropertyByteBlock(propertyID, byteBlock);
					}
				}
			}
			else
			{
				// If the size query fails for a focus-info property or with code 80, FocusInfo is
				// reset to an empty struct and the error is cleared. The event then fires, and
				// callers see a blank value instead of an error.
				if (dataType == EDSDK.EdsDataType.FocusInfo
					|| cameraError == 80u) // EF-S18-55mmf3.5-5.6 is FocusInfo error
				{
					device.FocusInfo = new EDSDK.EdsFocusInfo();
					cameraError = EDSDK.EDS_ERR_OK; // Avoid error when EF-S18-55mmf3.5-5.6
				}
			}

			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				// The id travels in the event wrapped as an IntPtr.
				device.OnPropertyChanged(new CameraPropertyChangedEventArgs(new IntPtr(propertyID)));
			}

			return cameraError;
		}
	}
}
