/*
 * Turns action requests for a DirectShow camera into commands on the controller's processor queue.
 * Run starts the queue and at once posts an open-session command, so capture begins without a
 * separate request. Picture and video start/stop requests become queued commands that run in
 * order. Shutdown instead calls the capture device directly.
 */
using System.Collections.Concurrent;

namespace Garteno.Devices
{
    public class DSCameraController : VideoController
    {
        public DSCameraController(DSCameraDevice camera) : base(camera)
        {
        }

        public override void Run()
        {
            base.Run();
            // Posted right after the processor starts, so opening the session is the first queued
            // command.
            processor.PostCommand(new DSOpenSessionCommand(this.Device as DSCameraDevice));
        }

        public override void RequestAction(ActionRequest a)
        {
            ActionRequest.Command command = a.Cmd;
            DSCameraDevice device = Device as DSCameraDevice;

            switch (command)
            {
                case ActionRequest.Command.CAMERA_TAKE_PICTURE:
                    {
                        processor.PostCommand(new DSTakePictureCommand(device));
                        break;
                    }
                case ActionRequest.Command.CAMERA_VIDEO_START:
                    {
                        processor.PostCommand(new DSOpenSessionCommand(device));
                        break;
                    }
                case ActionRequest.Command.CAMERA_VIDEO_STOP:
                    {
                        processor.PostCommand(new DSCloseSessionCommand(device));
                        break;
                    }
                case ActionRequest.Command.CLOSING:
                    {
                        // The close is queued before the processor is told to stop, so it sits
                        // ahead of the stop.
                        processor.PostCommand(new DSCloseSessionCommand(device));
                        processor.Stop();
                        break;
                    }
                case ActionRequest.Command.SHUT_DOWN:
                    {
                        // Stops capture at once on the calling thread, bypassing the queue, and
                        // leaves the processor untouched.
                        device.VideoDevice.Stop();
                        break;
                    }
                // Remote shooting has no DirectShow action here; these requests, like any unlisted
                // command, do nothing.
                case ActionRequest.Command.CAMERA_REMOTESHOOTING_START:
                case ActionRequest.Command.CAMERA_REMOTESHOOTING_STOP:
                    break;
            }
        }
    }
}
