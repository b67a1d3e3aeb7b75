using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using EDSDKLib;

namespace Garteno.Devices
{
	class EosDownloadCommand : Command
	{
		/// <summary>
		/// The command owns this directory item. Execute releases it and zeroes the field.
		/// </summary>
		IntPtr directoryItem = IntPtr.Zero;

		/// <summary>
		/// Takes over the caller's reference. The caller must not release it.
		/// </summary>
		public EosDownloadCommand(EosCameraDevice device, ref IntPtr inRef) : base(device) { directoryItem = inRef; }

		/// <summary>
		/// Covers commands that are never executed. The zeroed field prevents a second release.
		/// </summary>
		~EosDownloadCommand()
		{
			if (directoryItem != IntPtr.Zero)
			{
				EDSDK.EdsRelease(directoryItem);
				directoryItem = IntPtr.Zero;
			}
		}

		public override bool Execute()
		{
			EosCameraDevice device = this.device as EosCameraDevice;

			uint cameraError = EDSDK.EDS_ERR_OK;
			IntPtr stream = IntPtr.Zero;     // Prepare a stream for image data
			IntPtr streamPointer = IntPtr.Zero;     // Create a cache
			ulong length = 0;
			Bitmap result = null;
			EDSDK.EdsProgressCallback progressCallback = ProgressFunc;

			EDSDK.EdsDirectoryItemInfo dirinfo;

			// Get directory information
			cameraError = EDSDK.EdsGetDirectoryItemInfo(directoryItem, out dirinfo);

			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				// STARTED always carries a null bitmap; only COMPLETED has an image.
				device.OnDownload(new DownloadEventArgs(DownloadEventArgs.DownloadStatus.STARTED, result));
			}

			// Create a stream for download
			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				cameraError = EDSDK.EdsCreateMemoryStream(0, out stream);
			}

			// Set the progress callback to the stream
			// Specify event Proc.
			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				// Progress goes to ProgressFunc. The stream is passed as context but is not read
				// there. The delegate is kept alive below until the download has ended.
				cameraError = EDSDK.EdsSetProgressCallback(stream, progressCallback, EDSDK.EdsProgressOption.Periodically, stream);
			}

			// Download the image file using the stream.						
			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				// Downloads the whole file, dirinfo.Size bytes.
				cameraError = EDSDK.EdsDownload(directoryItem, dirinfo.Size, stream);
			}
			GC.KeepAlive(progressCallback);

			// Perform the complete process for downloaded data
			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				cameraError = EDSDK.EdsDownloadComplete(directoryItem);
			}

			// Get the pointer to the data
			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				cameraError = EDSDK.EdsGetPointer(stream, out streamPointer);
			}

			// Get the length to the data
			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				cameraError = EDSDK.EdsGetLength(stream, out length);
			}

			if (cameraError == EDSDK.EDS_ERR_OK)
			{
				// Copy the image data to the buffer
				Byte[] imageData = new Byte[length];
				// The int cast limits the copy to 2,147,483,647 bytes.
				Marshal.Copy(streamPointer, imageData, 0, (int)length);

				// The bitmap keeps reading its stream, so the stream is left open. Data that is no
				// bitmap format, such as a raw image, leaves result null.
				try
				{
					result = new Bitmap(new MemoryStream(imageData));
				}
				catch (ArgumentException)
				{
				}
			}

			if (result != null)
			{
				device.OnDownload(new DownloadEventArgs(DownloadEventArgs.DownloadStatus.COMPLETED, result));
			}

			// Release Item
			if (directoryItem != IntPtr.Zero)
			{
				cameraError = EDSDK.EdsRelease(directoryItem);
				directoryItem = IntPtr.Zero;
			}

			if (stream != IntPtr.Zero)
			{
				cameraError = EDSDK.EdsRelease(stream);
				stream = IntPtr.Zero;
			}

			// Either a non-OK code or a missing bitmap counts as a failed download.
			if (cameraError != EDSDK.EDS_ERR_OK || result == null)
			{
				device.OnError(new DeviceErrorEventArgs("Download failed: " + EosFramework.ConvertErrorCodeToString(cameraError)));
			}

			return true;
		}

		/// <summary>
		/// Always returns OK, so the SDK continues with the download.
		/// </summary>
		private uint ProgressFunc(uint inPercent, IntPtr inContext, ref bool outCancel)
		{
			device.OnProgressReport(new ProgressReportEventArgs((int)inPercent, ref outCancel));
			return EDSDK.EDS_ERR_OK;
		}
	}
}
