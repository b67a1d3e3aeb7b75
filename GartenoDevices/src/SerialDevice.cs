/*
 * Wraps the serial port of the rig, together with the events for its replies: id, property value,
 * and the ends of calibration, move, reset, capture and stop. Callers raise these events through
 * the virtual On methods.
 */
using System;
using System.IO.Ports;

namespace Garteno.Devices
{
    /// <summary>
    /// The rig on a serial port. Each message either way is two bytes.
    /// </summary>
    public class SerialDevice : Device
    {
        /// <summary>
        /// A silent rig makes reads throw TimeoutException after this many milliseconds.
        /// </summary>
        private const int ReadTimeout = 2000;

        public SerialPort Port { get; }

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler<SerialDeviceEventArgs> IdEvent = (a, e) => { };
        public event EventHandler<SerialDeviceEventArgs> GetProperty = (a, e) => { };
        public event EventHandler<EventArgs> CalibrationDone = (a, e) => { };
        public event EventHandler<EventArgs> MoveDone = (a, e) => { };
        public event EventHandler<EventArgs> ResetDone = (a, e) => { };
        public event EventHandler<EventArgs> CaptureDone = (a, e) => { };
        public event EventHandler<EventArgs> Stopped = (a, e) => { };

        public SerialDevice(string portName) : base(Device.Type.SERIAL)
        {
            // The port is only created here, with the given name and the read timeout. Its other
            // settings keep SerialPort's defaults, and it is not opened.
            Port = new SerialPort(portName) { ReadTimeout = ReadTimeout };
        }

        public virtual void OnIdEvent(SerialDeviceEventArgs e)
        {
            IdEvent(this, e);
        }

        public virtual void OnGetProperty(SerialDeviceEventArgs e)
        {
            GetProperty(this, e);
        }

        public virtual void OnCalibrationDone(EventArgs e)
        {
            CalibrationDone(this, e);
        }

        public virtual void OnMoveDone(EventArgs e)
        {
            MoveDone(this, e);
        }

        public virtual void OnResetDone(EventArgs e)
        {
            ResetDone(this, e);
        }

        public virtual void OnCaptureDone(EventArgs e)
        {
            CaptureDone(this, e);
        }

        public virtual void OnStopped(EventArgs e)
        {
            Stopped(this, e);
        }
    }
}
