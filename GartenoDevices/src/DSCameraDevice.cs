/*
 * Wraps an Accord DirectShow VideoCaptureDevice and forwards its frames as events. The constructor
 * turns on snapshots and subscribes to both frame events. Live frames then reach OnNewVideoFrame,
 * and snapshot frames, such as those from SimulateTrigger, reach OnDownload.
 */
using Accord.Video;
using Accord.Video.DirectShow;
using System.Runtime.Remoting.Contexts;

namespace Garteno.Devices
{
    public class DSCameraDevice : VideoDevice
    {
        public VideoCaptureDevice VideoDevice { get; }

        public DSCameraDevice(VideoCaptureDevice videoDevice)
        {
            VideoDevice = videoDevice;
            VideoDevice.ProvideSnapshots = true;
            VideoDevice.NewFrame += new NewFrameEventHandler(this.VideoCaptureDevice_OnNewFrame);
            VideoDevice.SnapshotFrame += new NewFrameEventHandler(this.VideoCaptureDevice_OnSnapshotFrame);
        }

        private void VideoCaptureDevice_OnNewFrame(object sender, NewFrameEventArgs e)
        {
            // Each frame is cloned so listeners get their own bitmap, which stays valid after the
            // handler returns; every frame is reported as COMPLETED.
            OnNewVideoFrame(new DownloadEventArgs(DownloadEventArgs.DownloadStatus.COMPLETED, e.Frame.Clone() as System.Drawing.Bitmap));
        }

        private void VideoCaptureDevice_OnSnapshotFrame(object sender, NewFrameEventArgs e)
        {
            OnDownload(new DownloadEventArgs(DownloadEventArgs.DownloadStatus.COMPLETED, e.Frame.Clone() as System.Drawing.Bitmap));
        }

    }
}
