/*
 * Defines the message a caller passes to a controller's RequestAction: a command code plus an
 * optional argument object. Controllers switch on Cmd and cast Arg to the subclass they expect.
 * SerialController, for example, reads the byte of a SerialActionRequestArgs as a property id.
 */
using System;

namespace Garteno.Devices
{

    public class ActionRequest
    {
        public Command Cmd { get; }

        public ActionRequestArgs Arg { get; }

        public ActionRequest(Command command, ActionRequestArgs arg)
        {
            Cmd = command;
            Arg = arg;
        }

        /// <summary>
        /// Each controller acts only on the commands in its own switch and ignores any other value.
        /// NONE is the enum's default value 0.
        /// </summary>
        public enum Command
        {
            NONE,
            CAMERA_DOWNLOAD,
            CAMERA_GET_PROPERTY,
            CAMERA_GET_PROPERTYDESC,
            CAMERA_TAKE_PICTURE,
            CAMERA_REMOTESHOOTING_START,
            CAMERA_REMOTESHOOTING_STOP,
            CAMERA_VIDEO_START,
            CAMERA_VIDEO_STOP,
            SERIAL_WRITE,
            SERIAL_ID,
            SERIAL_CALIBRATE,
            SERIAL_CAPTURE_START,
            SERIAL_CAPTURE_STOP,
            SERIAL_MOVE,
            SERIAL_RESET,
            SERIAL_STOP,
            SERIAL_GET_PROPERTY,
            MICROSCOPE_START,
            MICROSCOPE_TAKE_SNAPESHOT,
            CLOSING,
            SHUT_DOWN
        }
    }

    public class ActionRequestArgs
    {
        /// <summary>
        /// Nothing assigns Empty, so it holds null, and code that reads Arg must allow for a null
        /// argument.
        /// </summary>
        public static readonly ActionRequestArgs Empty;
    }

    public class NativeActionRequestArgs : ActionRequestArgs
    {
        public IntPtr Pointer { get; }

        public NativeActionRequestArgs(IntPtr pointer)
        {
            Pointer = pointer;
        }
    }

    public class SerialActionRequestArgs : ActionRequestArgs
    {
        public byte Data { get; }

        public SerialActionRequestArgs(byte data)
        {
            Data = data;
        }

    }
}
