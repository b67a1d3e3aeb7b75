/*
 * Drives a serial device. Requests become SerialCommand objects queued on the processor, and
 * replies the device sends on its own arrive through the port's DataReceived event. Run opens the
 * port before it starts the processor, so queued commands find the port open. CLOSING only stops
 * the processor, while SHUT_DOWN also closes the port and raises the device's shutdown event.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Ports;

namespace Garteno.Devices
{
    public class SerialController : DeviceController
    {
        /// <summary>
        /// The receive handler is attached once here, before Run opens the port.
        /// </summary>
        public SerialController(SerialDevice device) : base(device)
        {
            (Device as SerialDevice).Port.DataReceived += new SerialDataReceivedEventHandler(DataReceived);
        }

        public override void Run()
        {
            // open port
            var device = this.Device as SerialDevice;
            // SerialPort.Open throws if the port is already open, hence the IsOpen check.
            if (!device.Port.IsOpen)
            {
                device.Port.Open();
            }

            base.Run();
        }

        public override void RequestAction(ActionRequest a)
        {
            var command = a.Cmd;
            SerialDevice device = this.Device as SerialDevice;
            switch (command)
            {
                case ActionRequest.Command.SERIAL_ID:
                    {
                        processor.PostCommand(new SerialIdCommand(device));
                        break;
                    }
                case ActionRequest.Command.SERIAL_CALIBRATE:
                    {
                        processor.PostCommand(new SerialCalibrateCommand(device));
                        break;
                    }
                case ActionRequest.Command.SERIAL_MOVE:
                    {
                        processor.PostCommand(new SerialMoveCommand(device));
                        break;
                    }
                case ActionRequest.Command.SERIAL_RESET:
                    {
                        processor.PostCommand(new SerialResetCommand(device));
                        break;
                    }
                case ActionRequest.Command.SERIAL_STOP:
                    {
                        processor.PostCommand(new SerialStopCommand(device));
                        break;
                    }
                case ActionRequest.Command.SERIAL_CAPTURE_START:
                    {
                        processor.PostCommand(new SerialCaptureStart(device));
                        break;
                    }
                case ActionRequest.Command.SERIAL_CAPTURE_STOP:
                    {
                        processor.PostCommand(new SerialCaptureStop(device));
                        break;
                    }
                case ActionRequest.Command.SERIAL_GET_PROPERTY:
                    {
                        // Arg must be a SerialActionRequestArgs; with any other argument, or null,
                        // the cast yields null and reading Data throws.
                        processor.PostCommand(new SerialGetProperty(device, (a.Arg as SerialActionRequestArgs).Data));
                        break;
                    }
                case ActionRequest.Command.CLOSING:
                    processor.Stop();
                    break;
                // The processor is stopped first, then the port is closed, and only after both are
                // listeners told of the shutdown.
                case ActionRequest.Command.SHUT_DOWN:
                    processor.Stop();
                    device.Port.Close();
                    Device.OnShutDown(EventArgs.Empty);
                    break;
                // Microscope requests, like any command not listed, are ignored.
                case ActionRequest.Command.MICROSCOPE_START:
                case ActionRequest.Command.MICROSCOPE_TAKE_SNAPESHOT:
                    break;
            }
        }

        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort receiver = (sender as SerialPort);

            // A reply is two bytes, a code and then a value; second stays 0 if the port closed
            // after the first read.
            byte first, second = 0x00;
            try { 
                first = (byte)receiver.ReadByte();

                if (receiver.IsOpen)
                {
                    second = (byte)receiver.ReadByte();
                }
            }
            catch (TimeoutException)
            {
                // A timeout on either read drops the whole reply after an error is reported.
                Device.OnError(new DeviceErrorEventArgs("Serial device timeout. (DataReceived)"));
                return;
            }

            // Example: bytes 0xFF then 0x1A give "Code: 1A", and 0xFF then 0x05 give "Code: 5",
            // since "X" does not pad. Bytes 2 then 50 report progress 50. A first byte not listed
            // here is ignored.
            switch (first)
            {
                case 8:
                    ((SerialDevice)Device).OnCalibrationDone(EventArgs.Empty);
                    break;
                case 4:
                    ((SerialDevice)Device).OnMoveDone(EventArgs.Empty);
                    break;
                case 9:
                    ((SerialDevice)Device).OnResetDone(EventArgs.Empty);
                    break;
                case 0xFF:
                    Device.OnError(new DeviceErrorEventArgs("Serial device error. Code: " + second.ToString("X")));
                    break;
                case 2:
                    Device.OnProgressReport(new ProgressReportEventArgs(second));
                    break;
            }
        }
    }
}
