// Stand-in for Accord.Video (not served here): the frame event that the DirectShow stand-in raises.
using System;
using System.Drawing;

namespace Accord.Video
{
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public class NewFrameEventArgs : EventArgs
    {
        /// <summary>
        /// Owned by the device, which disposes it once the handlers return.
        /// </summary>
        public Bitmap Frame { get; }

        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }
    }
}
