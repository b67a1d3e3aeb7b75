/*
 * Drives one EOS camera through the EDSDK. The constructor registers callbacks with the SDK; each
 * callback turns a camera event into an ActionRequest, and RequestAction maps each request to an
 * Eos command posted to the processor, so the commands run one at a time on the processor's
 * thread. Run queues the session opening. CLOSING queues the session closing and then stops the
 * processor, while SHUT_DOWN stops it and raises the device's ShutDown event.
 */
using System;

using EDSDKLib;

namespace Garteno.Devices
{
    public class EosCameraController : CameraController
    {
        /// <summary>
        /// Kept in fields so that the delegates handed to the SDK stay alive.
        /// </summary>
        private readonly EDSDK.EdsObjectEventHandler objectEventHandler;
        private readonly EDSDK.EdsPropertyEventHandler propertyEventHandler;
        private readonly EDSDK.EdsStateEventHandler stateEventHandler;

        /// <summary>
        /// The camera's own events are turned into requests from here on.
        /// </summary>
        public EosCameraController(EosCameraDevice camera) : base(camera)
        {
            objectEventHandler = ObjectEvent;
            propertyEventHandler = PropertyEvent;
            stateEventHandler = StateEvent;
            // All events of each kind are routed here; the handlers pick out the few they act on
            // and ignore the rest.
            EDSDK.EdsSetObjectEventHandler(camera.Camera, EDSDK.ObjectEvent_All, objectEventHandler, IntPtr.Zero);
            EDSDK.EdsSetPropertyEventHandler(camera.Camera, EDSDK.PropertyEvent_All, propertyEventHandler, IntPtr.Zero);
            EDSDK.EdsSetCameraStateEventHandler(camera.Camera, EDSDK.StateEvent_All, stateEventHandler, IntPtr.Zero);
        }

        public override void Run()
        {
            base.Run();
            // The open-session command is queued ahead of any request posted later, since the
            // processor runs commands in order.
            processor.PostCommand(new EosOpenSessionCommand(this.Device as EosCameraDevice));
        }

        /// <summary>
        /// Queues a property write. data must be of the property's own type, such as a uint.
        /// </summary>
        public void SetProperty(uint propertyID, object data)
        {
            processor.PostCommand(new EosSetPropertyCommand(this.Device as EosCameraDevice, propertyID, data));
        }

        public override void RequestAction(ActionRequest a)
        {
            EosCameraDevice device = Device as EosCameraDevice;

            switch (a.Cmd)
            {
                case ActionRequest.Command.CAMERA_DOWNLOAD:
                    {
                        // The directory item comes from ObjectEvent, which wraps the SDK's
                        // reference in NativeActionRequestArgs.
                        IntPtr directoryItem = (a.Arg as NativeActionRequestArgs).Pointer;
                        processor.PostCommand(new EosDownloadCommand(device, ref directoryItem));
                        break;
                    }
                case ActionRequest.Command.CAMERA_GET_PROPERTY:
                    {
                        // The property id travels inside the pointer, and PropertyId unwraps it.
                        processor.PostCommand(new EosGetPropertyCommand(device, PropertyId(a.Arg)));
                        break;
                    }
                case ActionRequest.Command.CAMERA_GET_PROPERTYDESC:
                    {
                        processor.PostCommand(new EosGetPropertyDescCommand(device, PropertyId(a.Arg)));
                        break;
                    }
                case ActionRequest.Command.CAMERA_REMOTESHOOTING_START:
                    {
                        processor.PostCommand(new EosSetRemoteShootingCommand(device, EDSDK.DcRemoteShootingModeStart));
                        break;
                    }
                case ActionRequest.Command.CAMERA_REMOTESHOOTING_STOP:
                    {
                        processor.PostCommand(new EosSetRemoteShootingCommand(device, EDSDK.DcRemoteShootingModeStop));
                        break;
                    }
                case ActionRequest.Command.CLOSING:
                    {
                        // Stop lets commands already queued finish, so this close runs before the
                        // thread ends; requests posted after it are dropped.
                        processor.PostCommand(new EosCloseSessionCommand(device));
                        processor.Stop();
                        break;
                    }
                case ActionRequest.Command.SHUT_DOWN:
                    {
                        // Stop waits for the queued commands to end, unless it is called from the
                        // processor's own thread, before ShutDown is raised.
                        processor.Stop();
                        Device.OnShutDown(EventArgs.Empty);
                        break;
                    }
            }
        }

        /// <summary>
        /// An empty Arg stands for the whole list that the property commands read.
        /// </summary>
        private static uint PropertyId(ActionRequestArgs arg)
        {
            // Example: PropertyEvent wraps id 5 as an IntPtr of 5; ToInt64 gives 5 and the cast
            // returns 5. Any other Arg, such as ActionRequestArgs.Empty, gives PropID_Unknown.
            return arg is NativeActionRequestArgs native ? (uint)native.Pointer.ToInt64() : EDSDK.PropID_Unknown;
        }

        private uint ObjectEvent(uint inEvent, IntPtr inRef, IntPtr inContext)
        {
            // Only a transfer request is acted on; every event, handled or not, answers EDS_ERR_OK
            // to the SDK.
            if (inEvent == EDSDK.ObjectEvent_DirItemRequestTransfer)
            {
                RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_DOWNLOAD, new NativeActionRequestArgs(inRef)));
            }
            return EDSDK.EDS_ERR_OK;
        }

        private uint PropertyEvent(uint inEvent, uint inPropertyID, uint inParam, IntPtr inContext)
        {
            // The uint id is carried in the pointer so it fits NativeActionRequestArgs.
            var property = new NativeActionRequestArgs(new IntPtr(inPropertyID));
            if (inEvent == EDSDK.PropertyEvent_PropertyChanged)
            {
                RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_GET_PROPERTY, property));
            }
            else if (inEvent == EDSDK.PropertyEvent_PropertyDescChanged)
            {
                RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_GET_PROPERTYDESC, property));
            }
            return EDSDK.EDS_ERR_OK;
        }

        private uint StateEvent(uint inEvent, uint inParameter, IntPtr inContext)
        {
            // A camera shutdown takes the SHUT_DOWN path, which stops the processor without
            // queuing a session close.
            if (inEvent == EDSDK.StateEvent_Shutdown)
            {
                RequestAction(new ActionRequest(ActionRequest.Command.SHUT_DOWN, ActionRequestArgs.Empty));
            }
            return EDSDK.EDS_ERR_OK;
        }
    }
}
