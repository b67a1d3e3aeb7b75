/*
 * Runs EosCameraController against the single camera EosFramework reports. Every device event is
 * turned into a line of text in a blocking queue, so tests can take events in order with a
 * timeout. xUnit builds a new instance for each test, so each test gets its own controller. The
 * constructor subscribes before Run, and Dispose sends SHUT_DOWN afterwards. Tests check results
 * both directly on the camera through EDSDK calls and in the device's Properties and PropertyDescs
 * maps.
 */
using EDSDKLib;
using Garteno.Devices;
using System;
using System.Collections.Concurrent;
using System.Linq;
using Xunit;

namespace Garteno.Tests
{
    /// <summary>
    /// Runs the EOS controller against the EDSDK stand-in's one camera.
    /// </summary>
    public class EosCameraTests : IDisposable
    {
        /// <summary>
        /// Ids that a full property read must report as events. They are also the only keys allowed
        /// in device.Properties.
        /// </summary>
        private static readonly uint[] PropertyList = { 0x436, 0x401, 0x106, 0x406, 0x405, 0x402, 0x403, 0x407, 0x100, 0x40A, 0x08, 0x01000415, 0x01000423, 0x01000506, 0x01000422, 0x01000438, 0x01000421 };
        /// <summary>
        /// Ids that a full description read must report. They are also the only keys allowed in
        /// device.PropertyDescs.
        /// </summary>
        private static readonly uint[] PropertyDescList = { 0x436, 0x401, 0x106, 0x406, 0x405, 0x402, 0x403, 0x407, 0x100, 0x50E, 0x01000423 };

        /// <summary>
        /// The field initializer runs before the constructor, so construction fails unless exactly
        /// one device exists.
        /// </summary>
        private readonly EosCameraDevice device = Assert.Single(EosFramework.GetCameraDevices());
        private readonly EosCameraController controller;
        private readonly BlockingCollection<string> events = new BlockingCollection<string>();

        public EosCameraTests()
        {
            controller = new EosCameraController(device);
            device.Error += (s, e) => events.Add("error " + e.Message);
            device.PropertyChanged += (s, e) => events.Add("property " + e.PropertyId.ToInt64());
            device.PropertyDescChanged += (s, e) => events.Add("desc " + e.PropertyId.ToInt64());
            device.ProgressReport += (s, e) => events.Add("progress " + e.Progress);
            // The bitmap width is added to the text, so a single string such as "download
            // COMPLETED 640" checks both the status and the image.
            device.Download += (s, e) => events.Add("download " + e.Status + (e.Bitmap == null ? "" : " " + e.Bitmap.Width));
            // All handlers are attached before Run, so events raised while the session opens are
            // already queued.
            controller.Run();
        }

        public void Dispose()
        {
            // SHUT_DOWN ends the controller after each test, so the next test can open its own
            // session.
            controller.RequestAction(new ActionRequest(ActionRequest.Command.SHUT_DOWN, ActionRequestArgs.Empty));
        }

        /// <summary>
        /// Returns once the commands posted before it have run.
        /// </summary>
        private void Close()
        {
            controller.RequestAction(new ActionRequest(ActionRequest.Command.CLOSING, ActionRequestArgs.Empty));
        }

        /// <summary>
        /// Waits at most 5 s for the next event. Tests that call it in sequence therefore also
        /// check the exact order of events.
        /// </summary>
        private string Next()
        {
            Assert.True(events.TryTake(out var next, 5000), "no event");
            return next;
        }

        /// <summary>
        /// Reads a value straight from the camera, bypassing the controller's cache, and fails
        /// unless the call returns EDS_ERR_OK.
        /// </summary>
        private static uint CameraValue(IntPtr camera, uint propertyID)
        {
            Assert.Equal(EDSDK.EDS_ERR_OK, EDSDK.EdsGetPropertyData(camera, propertyID, 0, out uint value));
            return value;
        }

        [Fact]
        public void RunOpensTheSessionAndCloseClosesIt()
        {
            Assert.Equal("property 11", Next()); // 0x0B, written while the session opened
            // NativeActionRequestArgs carries one property id in an IntPtr. 0x401 is 1025 in
            // decimal, which matches the event text.
            controller.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_GET_PROPERTY, new NativeActionRequestArgs(new IntPtr(0x401))));
            Assert.Equal("property 1025", Next());

            Close();
            // After Close the session is gone, so a direct read has to fail with
            // EDS_ERR_SESSION_NOT_OPEN.
            Assert.Equal(EDSDK.EDS_ERR_SESSION_NOT_OPEN, EDSDK.EdsGetPropertyData(device.Camera, 0x401, 0, out uint _));
        }

        [Fact]
        public void ReadingTheWholeListKeepsEveryValueAndDescription()
        {
            // Empty arguments ask for every property. The test expects every id in PropertyList to
            // be reported.
            controller.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_GET_PROPERTY, ActionRequestArgs.Empty));
            controller.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_GET_PROPERTYDESC, ActionRequestArgs.Empty));
            Close();

            // The snapshot is taken after Close, so events from both reads have been queued.
            // ToList leaves the queue unchanged.
            var seen = events.ToList();
            Assert.All(PropertyList, id => Assert.Contains("property " + id, seen));
            Assert.All(PropertyDescList, id => Assert.Contains("desc " + id, seen));
            Assert.Equal("Stand-in EOS", device.Properties[0x100]);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, device.Properties[0x01000415]);
            // Assert.Subset takes the smaller set second: every key the device stored must be in
            // PropertyList.
            Assert.Subset(device.Properties.Keys.ToHashSet(), PropertyList.ToHashSet());
            Assert.Equal(new[] { 0x48, 0x50, 0x58 }, device.PropertyDescs[0x402].PropDesc);
            Assert.Subset(device.PropertyDescs.Keys.ToHashSet(), PropertyDescList.ToHashSet());
        }

        [Fact]
        public void SettingAPropertyReachesTheCameraAndTheDevice()
        {
            // The session-open event is taken first so it can't be mistaken for the event from the
            // set.
            Assert.Equal("property 11", Next());

            controller.SetProperty(0x406, 0x28u);
            Assert.Equal("property " + 0x406, Next());
            // The new value must show up both on the camera and in the device's cache.
            Assert.Equal(0x28u, CameraValue(device.Camera, 0x406));
            Assert.Equal(0x28u, device.Properties[0x406]);

            // An id the camera does not have must come back as an Error event whose text names the
            // EDSDK error. No exception reaches the test.
            controller.SetProperty(0x999, 1u);
            Assert.Equal("error Set property command: EDS_ERR_PROPERTIES_UNAVAILABLE", Next());
        }

        [Fact]
        public void RemoteShootingStartAndStopReachTheCamera()
        {
            controller.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_REMOTESHOOTING_START, ActionRequestArgs.Empty));
            // Start is checked by polling the camera because no Close follows it. Stop is checked
            // after Close, which waits for the queued command.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => EDSDK.RemoteShootingMode(device.Camera) == EDSDK.DcRemoteShootingModeStart, 5000));

            controller.RequestAction(new ActionRequest(ActionRequest.Command.CAMERA_REMOTESHOOTING_STOP, ActionRequestArgs.Empty));
            Close();
            Assert.Equal(EDSDK.DcRemoteShootingModeStop, EDSDK.RemoteShootingMode(device.Camera));
        }

        [Fact]
        public void PressingTheShutterDownloadsThePicture()
        {
            Assert.Equal("property 11", Next());

            // The shutter is pressed on the camera side, not through the controller. The
            // controller is expected to report a download: STARTED, four progress steps, then
            // COMPLETED with a bitmap 640 wide.
            EDSDK.PressShutter(device.Camera);

            Assert.Equal("download STARTED", Next());
            Assert.Equal(new[] { "progress 25", "progress 50", "progress 75", "progress 100" }, new[] { Next(), Next(), Next(), Next() });
            Assert.Equal("download COMPLETED 640", Next());
        }
    }
}
