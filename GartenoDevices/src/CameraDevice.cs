/*
 * Camera base type whose On methods raise the PictureTaken and Download events.
 */
using System;

namespace Garteno.Devices
{
    public class CameraDevice : Device
	{
		/// <summary>
		/// Both events start with an empty handler, so raising them never meets a null delegate
		/// even when nothing has subscribed.
		/// </summary>
		public event EventHandler<EventArgs> PictureTaken = (a,e) => { };
		public event EventHandler<DownloadEventArgs> Download = (a,e) => { };

		public CameraDevice() : base(Device.Type.CAMERA) { }

		public virtual void OnPictureTaken()
		{
			PictureTaken(this, EventArgs.Empty);
		}

		public virtual void OnDownload(DownloadEventArgs e)
		{
			Download(this, e);
		}
	}
}
