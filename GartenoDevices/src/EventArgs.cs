/*
 * Event data the devices raise: a download's stage and picture, a progress value with the device's
 * cancel flag, a camera property id, and a serial device's integer value. Each value is set only
 * in a constructor, so handlers can read it but not change it.
 */
using System;
using System.Drawing;

namespace Garteno.Devices
{
    public class DownloadEventArgs : EventArgs
    {
        public enum DownloadStatus
        {
            STARTED,
            COMPLETED
        }

        public DownloadStatus Status { get; }

        /// <summary>
        /// Null while STARTED; the picture once COMPLETED.
        /// </summary>
        public Bitmap Bitmap { get; }

        public DownloadEventArgs(DownloadStatus status, Bitmap bitmap)
        {
            Status = status;
            Bitmap = bitmap;
        }
    }

    public class ProgressReportEventArgs : EventArgs
    {
        public int Progress { get; }

        /// <summary>
        /// The cancel flag as the device reported it.
        /// </summary>
        public bool Cancel { get; }

        /// <summary>
        /// With this constructor Cancel stays false.
        /// </summary>
        public ProgressReportEventArgs(int progress)
        {
            Progress = progress;
        }

        /// <summary>
        /// Cancel keeps a copy of the flag taken here. Since it has no setter, a handler cannot
        /// change the caller's flag through it.
        /// </summary>
        public ProgressReportEventArgs(int progress, ref bool cancel) : this(progress)
        {
            Cancel = cancel;
        }
    }

    /// <summary>
    /// Carries the property id as an IntPtr.
    /// </summary>
    public class CameraPropertyChangedEventArgs : EventArgs
    {
        public IntPtr PropertyId { get; private set; }

        public CameraPropertyChangedEventArgs(IntPtr propertyId) : base()
        {
            PropertyId = propertyId;
        }
    }

    public class SerialDeviceEventArgs : EventArgs
    {
        public int Value { get; }

        public SerialDeviceEventArgs(int value)
        {
            Value = value;
        }
    }
}
