using System;

namespace Garteno.Devices
{
    /// <summary>
    /// A camera that also delivers live video frames.
    /// </summary>
    public class VideoDevice : CameraDevice
    {
        public event EventHandler<DownloadEventArgs> NewVideoFrame = (a, e) => { };

        public virtual void OnNewVideoFrame(DownloadEventArgs e)
        {
            NewVideoFrame(this, e);
        }
    }

    public class VideoController : CameraController
    {
        public VideoController(VideoDevice camera) : base(camera)
        {
        }
    }
}
