/*
 * Base of the camera and serial devices: it records which kind of device it is and raises error,
 * busy, progress and shutdown events for its users.
 */
using System;

namespace Garteno.Devices
{
    public class Device
    {
        public enum Type
        {
            CAMERA,
            SERIAL
        }

        public Type DeviceType { get; }

        /// <summary>
        /// Each event starts with an empty handler, so the On methods can raise it without a null
        /// check even when nobody has subscribed.
        /// </summary>
        public event EventHandler<DeviceErrorEventArgs> Error = (a, e) => { };
        public event EventHandler<DeviceErrorEventArgs> DeviceBusy = (a, e) => { };
        public event EventHandler<ProgressReportEventArgs> ProgressReport = (a, e) => { };
        public event EventHandler<EventArgs> ShutDown = (a, e) => { };

        public Device(Type type)
        {
            DeviceType = type;
        }

        public virtual void OnError(DeviceErrorEventArgs e)
        {
            Error(this, e);
        }

        public virtual void OnDeviceBusy(DeviceErrorEventArgs e)
        {
            DeviceBusy(this, e);
        }

        public virtual void OnProgressReport(ProgressReportEventArgs e)
        {
            ProgressReport(this, e);
        }

        public virtual void OnShutDown(EventArgs e)
        {
            ShutDown(this, e);
        }
    }
}
