/*
 * Opens the EDSDK session for an EosCameraDevice and prepares the camera for transfers to the
 * host. Before opening, it writes eleven values to property 0x01000000. After opening, it writes
 * property 0x0B, locks the camera UI, sets the host capacity and unlocks the UI. The final error
 * code, if any, goes to OnError.
 */
using EDSDKLib;

namespace Garteno.Devices
{
	class EosOpenSessionCommand : Command
	{
		public EosOpenSessionCommand(EosCameraDevice device) : base(device) { }

		public override bool Execute()
		{
			EosCameraDevice device = this.device as EosCameraDevice;
			uint cameraError = EDSDK.EDS_ERR_OK;

			// Each call in this block overwrites cameraError, and none of these results is
			// checked.
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 344198641, sizeof(int), 0x01000415u);
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 95646733, sizeof(int), 0x01000544u);
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 397354417, sizeof(int), 0x01000422u);
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 705434228, sizeof(int), 0x01000423u);
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 1697663145, sizeof(int), 0x01000506u);
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 551368201, sizeof(int), 0x01000204u);
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 1367279965, sizeof(int), 0x01000438u);
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 14759065, sizeof(int), 0x01000421u);
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 1373447830, sizeof(int), 0x01000016u);
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 16413175, sizeof(int), 0x01000017u);
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x01000000, 158860912, sizeof(int), 0x01000018u);

			cameraError = EDSDK.EdsOpenSession(device.Camera);

			bool is_statuscommand = false;
			// This write overwrites the EdsOpenSession result, so success is judged from here on.
			cameraError = EDSDK.EdsSetPropertyData(device.Camera, 0x0B, 0, sizeof(int), 2u);

			// Confirm that the command is accepted, and continue processing
			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				cameraError = EDSDK.EdsSendStatusCommand(device.Camera, EDSDK.CameraState_UILock, 0);
			}

			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				// Records that the lock succeeded, so the unlock below is sent exactly when a lock
				// was taken, even if the capacity call fails.
				is_statuscommand = true;
			}

			// To send the PC Capacity to camera. Please call EdsSetCapacity any time before taking or transfering a picture to the camera.
			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				EDSDK.EdsCapacity capacity = new EDSDK.EdsCapacity();
				// 0x7FFFFFFF is the largest positive 32-bit value, and 0x1000 is 4096 bytes per
				// sector.
				capacity.NumberOfFreeClusters = 0x7FFFFFFF;
				capacity.BytesPerSector = 0x1000;
				capacity.Reset = 1;
				cameraError = EDSDK.EdsSetCapacity(device.Camera, capacity);
			}

			if (is_statuscommand)
			{
				// The unlock result replaces the capacity result, so a capacity failure followed
				// by a good unlock is not reported.
				cameraError = EDSDK.EdsSendStatusCommand(device.Camera, EDSDK.CameraState_UIUnLock, 0);
			}

			if (cameraError != EDSDK.EDS_ERR_OK)
			{
				device.OnError(new DeviceErrorEventArgs("Open session command: " + EosFramework.ConvertErrorCodeToString(cameraError)));
			}

			// Execute returns true whether or not an error occurred.
			return true;
		}
	}
}
